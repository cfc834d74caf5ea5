// Stand-in for the bench in front of the simulated instrument: what the user has connected at its test ports and on its external source bus.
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

        /// <summary>The external sources on the instrument's source bus, by its source slots A to D; null where none is connected.</summary>
        public static readonly BenchSource[] ExternalSources = new BenchSource[4];
    }

    /// <summary>An external source connected to the simulated instrument: its model and range.</summary>
    public sealed class BenchSource
    {
        /// <summary>Model name.</summary>
        public string Model { get; set; }

        /// <summary>Lowest frequency in Hz.</summary>
        public double LowFreq { get; set; }

        /// <summary>Highest frequency in Hz.</summary>
        public double HighFreq { get; set; }

        /// <summary>Lowest power in dBm.</summary>
        public float LowPower { get; set; }

        /// <summary>Highest power in dBm.</summary>
        public float HighPower { get; set; }

        /// <summary>Most points of a sweep the source takes.</summary>
        public uint MaxPoints { get; set; }
    }
}
