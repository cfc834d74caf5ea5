namespace ObneTec.Utilities
{
    /// <summary>
    /// The unit endings that values are displayed with.
    /// </summary>
    public class Terminator
    {
        /// <summary>
        /// The kind of unit a displayed value ends with.
        /// </summary>
        public enum TerminatorType
        {
            Celsius,
            CmplxdBm,
            Coma,
            DB_v40,
            DB_v80,
            DBm,
            Dac,
            DataPoint,
            Dbm,
            Decibels,
            Deg,
            DegC,
            DegSign_v180,
            DegSign_v360,
            DiagnosticSDES,
            FREQ,
            Freq,
            GENERAL_1,
            Gamma,
            Hertz,
            Hz,
            Impedance,
            Index,
            Interpolated,
            Linear_v21,
            MagUnitWithoutdB,
            NA,
            Native,
            Normalized,
            Ohm,
            Q,
            RAW_NUMBER,
            Sec,
            SecondaryParam,
            SpecialCase1,
            Unitless,
            Unspecified,
            Volts,
            dB,
            dBm,
        }
    }
}
