namespace VallaLio.Impl.PostProcessing.Calibration
{
    /// <summary>
    /// Calibrator action masks for changes of the calibration coefficients.
    /// </summary>
    internal static class CalActionNeeded
    {
        /// <summary>The needed measurements change, so they are configured again and validated.</summary>
        public const ushort REGENERATE_COEFS = (ushort)(CalActionBitField.ActionFlag.ConfigureBitsNeeded | CalActionBitField.ActionFlag.ValidateCompleteNeededBits);
        /// <summary>The measured data is kept; only its completeness is validated again.</summary>
        public const ushort REASSIGN_COEFS = (ushort)CalActionBitField.ActionFlag.ValidateCompleteNeededBits;
    }

    /// <summary>
    /// Calibrator action masks for the state of a port calibration.
    /// </summary>
    internal static class PortCalState
    {
        /// <summary>The port calibration must be verified again: its standards (a response type) changed, so the needed measurements are configured again first.</summary>
        public const ushort PortCalStateMustVerify = (ushort)(CalActionBitField.ActionFlag.ConfigureBitsNeeded | CalActionBitField.ActionFlag.ValidateCompleteNeededBits);
    }
}
