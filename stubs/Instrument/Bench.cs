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
        Thru,
        /// <summary>A short at the end of an air line of <see cref="SimulatedBench.OffsetShort1Length"/> (reflection -exp(-2jwl/c)).</summary>
        OffsetShort1,
        /// <summary>A short at the end of an air line of <see cref="SimulatedBench.OffsetShort2Length"/>.</summary>
        OffsetShort2,
        /// <summary>A matched air line of <see cref="SimulatedBench.LineLength"/> joining port 1 to port 2 (reflection 0, transmission exp(-jwl/c)); set at port 1, it is what both ports see.</summary>
        Line
    }

    /// <summary>Terminations connected at the simulated instrument's ports.</summary>
    public static class SimulatedBench
    {
        /// <summary>Termination at port 1.</summary>
        public static PortTermination Port1 { get; set; }

        /// <summary>Termination at port 2.</summary>
        public static PortTermination Port2 { get; set; }

        /// <summary>Air line length (m) of the first offset short.</summary>
        public const double OffsetShort1Length = 0.010;

        /// <summary>Air line length (m) of the second offset short.</summary>
        public const double OffsetShort2Length = 0.025;

        /// <summary>Air line length (m) of the line.</summary>
        public const double LineLength = 0.020;
    }
}
