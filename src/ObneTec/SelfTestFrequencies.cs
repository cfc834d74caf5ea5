namespace ObneTec
{
    /// <summary>Frequencies swept by the self test.</summary>
    public static class SelfTestFrequencies
    {
        /// <summary>Self-test frequencies in Hz, ascending.</summary>
        public static readonly double[] Frequencies = { 10E6, 100E6, 1E9, 3E9, 6E9 };
    }
}
