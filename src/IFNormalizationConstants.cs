namespace VallaLio.Impl
{
    /// <summary>
    /// Frequency bands swept by the IF normalization; entry i of each table describes band i.
    /// </summary>
    internal static class IFNormalizationConstants
    {
        /// <summary>Band start frequencies in Hz.</summary>
        public static readonly double[] StartFreqVal = { 10E6, 105E6, 1.05E9 };
        /// <summary>Band stop frequencies in Hz.</summary>
        public static readonly double[] StopFreqVal = { 100E6, 1E9, 6E9 };
        /// <summary>Points in each band.</summary>
        public static readonly int[] NumPoints = { 91, 180, 100 };
        /// <summary>Frequency step of each band in Hz: span over points minus one.</summary>
        public static readonly double[] StepSizeVal = ComputeSteps();

        private static double[] ComputeSteps()
        {
            double[] steps = new double[NumPoints.Length];
            for (int i = 0; i < steps.Length; i++)
            {
                steps[i] = NumPoints[i] > 1 ? (StopFreqVal[i] - StartFreqVal[i]) / (NumPoints[i] - 1) : 0.0;
            }
            return steps;
        }
    }
}
