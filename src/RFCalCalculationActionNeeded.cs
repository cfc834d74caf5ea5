using VallaLio.Impl.PostProcessing.Calibration;

namespace VallaLio.Impl
{
    /// <summary>
    /// Calibrator action masks that start a calibration calculation.
    /// </summary>
    internal static class RFCalCalculationActionNeeded
    {
        /// <summary>Restarts the calibration from scratch and configures the needed measurements.</summary>
        public const ushort StartCalProcess = (ushort)(CalActionBitField.ActionFlag.RestartAction | CalActionBitField.ActionFlag.ConfigureBitsNeeded);
    }
}
