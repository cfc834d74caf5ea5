using System;
using System.Globalization;

namespace ObneTec.Utilities
{
    /// <summary>
    /// Formats values with an SI prefix and unit for display, and converts time to distance.
    /// </summary>
    public static class UnitConversion
    {
        #region Constants
        /// <summary>
        /// Speed of light in vacuum, in meters per second.
        /// </summary>
        private const double SpeedOfLight = 2.99792458e+08;

        private static readonly double[] PrefixFactors = { 1e12, 1e9, 1e6, 1e3, 1.0, 1e-3, 1e-6, 1e-9, 1e-12, 1e-15 };
        private static readonly string[] PrefixNames = { "T", "G", "M", "k", "", "m", "\u00B5", "n", "p", "f" };
        #endregion

        #region Display formatting
        /// <summary>
        /// Formats the value in the best prefix of its unit, without trailing zeros.
        /// </summary>
        public static string GetAppropDisplayValueAndUnitsTrimZero(double value, Terminator.TerminatorType type)
        {
            if (type == Terminator.TerminatorType.Coma)
            {
                return Math.Round(value, 6).ToString("#,0.######", CultureInfo.InvariantCulture);
            }
            string unit;
            double scaled = Scale(value, type, out unit);
            return Compose(Math.Round(scaled, 9).ToString("0.#########", CultureInfo.InvariantCulture), unit);
        }

        /// <summary>
        /// Formats the value in the best prefix of its unit with the given number of decimals.
        /// </summary>
        public static string GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(double value, Terminator.TerminatorType type, int decimals)
        {
            string unit;
            double scaled = Scale(value, type, out unit);
            int places = Math.Max(0, Math.Min(15, decimals));
            return Compose(scaled.ToString("F" + places.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture), unit);
        }

        /// <summary>
        /// Formats the value in the best prefix of its unit with the decimals set for that unit.
        /// </summary>
        public static string GetAppropDisplayValueAndUnitsTrimZeroAppendWPredefinedDecimalPlaces(double value, Terminator.TerminatorType type)
        {
            return GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(value, type, GetPredefinedDecimalPlaces(type));
        }

        /// <summary>
        /// Gives the units of the upper and lower readouts of a graph type; unlisted types keep the given ones.
        /// </summary>
        public static void GetTerminatorTypePerGraphType(MTEnum.GraphTypeEnum graphType, ref Terminator.TerminatorType topType, ref Terminator.TerminatorType bottomType)
        {
            switch (graphType)
            {
                case MTEnum.GraphTypeEnum.Log_Mag:
                case MTEnum.GraphTypeEnum.Smith_LogMag:
                    topType = Terminator.TerminatorType.dB;
                    bottomType = Terminator.TerminatorType.dB;
                    break;
                case MTEnum.GraphTypeEnum.Phase:
                    topType = Terminator.TerminatorType.Deg;
                    bottomType = Terminator.TerminatorType.Deg;
                    break;
                case MTEnum.GraphTypeEnum.Group_Delay:
                    topType = Terminator.TerminatorType.Sec;
                    bottomType = Terminator.TerminatorType.Sec;
                    break;
                case MTEnum.GraphTypeEnum.Smith_Parameter:
                case MTEnum.GraphTypeEnum.Smith_Real:
                case MTEnum.GraphTypeEnum.Smith_Imag:
                    topType = Terminator.TerminatorType.Ohm;
                    bottomType = Terminator.TerminatorType.Ohm;
                    break;
                case MTEnum.GraphTypeEnum.Normalized_Mag:
                    topType = Terminator.TerminatorType.Normalized;
                    bottomType = Terminator.TerminatorType.Normalized;
                    break;
                case MTEnum.GraphTypeEnum.Lin_Mag:
                case MTEnum.GraphTypeEnum.VSWR:
                case MTEnum.GraphTypeEnum.Real:
                case MTEnum.GraphTypeEnum.Imaginary:
                case MTEnum.GraphTypeEnum.Polar_Real:
                case MTEnum.GraphTypeEnum.Polar_Imag:
                case MTEnum.GraphTypeEnum.Real_Time_Mag:
                case MTEnum.GraphTypeEnum.Im_Time:
                case MTEnum.GraphTypeEnum.Real_Imaginary:
                case MTEnum.GraphTypeEnum.Im_Time_Re_Time:
                case MTEnum.GraphTypeEnum.Imag_Time_Real_Time:
                case MTEnum.GraphTypeEnum.Real_Imag_Time:
                case MTEnum.GraphTypeEnum.Imag_Time_Real:
                case MTEnum.GraphTypeEnum.Imag_Time_Real_Imag:
                case MTEnum.GraphTypeEnum.Real_Imag_Real_Time:
                case MTEnum.GraphTypeEnum.Imag_Real_Imag_Time:
                case MTEnum.GraphTypeEnum.Real_Imag_Imag_Time:
                    topType = Terminator.TerminatorType.Unitless;
                    bottomType = Terminator.TerminatorType.Unitless;
                    break;
                case MTEnum.GraphTypeEnum.Log_Mag_Phase:
                case MTEnum.GraphTypeEnum.Polar_Log_Mag_Phase:
                    topType = Terminator.TerminatorType.dB;
                    bottomType = Terminator.TerminatorType.Deg;
                    break;
                case MTEnum.GraphTypeEnum.Lin_Mag_Phase:
                case MTEnum.GraphTypeEnum.VSWR_Phase:
                case MTEnum.GraphTypeEnum.Polar_Mag_Phase:
                    topType = Terminator.TerminatorType.Unitless;
                    bottomType = Terminator.TerminatorType.Deg;
                    break;
                case MTEnum.GraphTypeEnum.Group_Delay_Phase:
                    topType = Terminator.TerminatorType.Sec;
                    bottomType = Terminator.TerminatorType.Deg;
                    break;
                case MTEnum.GraphTypeEnum.Smith_Phase:
                    topType = Terminator.TerminatorType.Unitless;
                    bottomType = Terminator.TerminatorType.Deg;
                    break;
            }
        }
        #endregion

        #region Time and distance
        /// <summary>
        /// Converts a time in seconds to a distance in meters in vacuum.
        /// </summary>
        public static double ConvertTimeToDistanceMKS(double time)
        {
            return ConvertTimeToDistanceMKS(time, 1.0);
        }

        /// <summary>
        /// Converts a time in seconds to a distance in meters in a medium of the given dielectric constant.
        /// </summary>
        public static double ConvertTimeToDistanceMKS(double time, double dielectric)
        {
            return time * SpeedOfLight / Math.Sqrt(dielectric);
        }

        /// <summary>
        /// Converts a distance in meters to a time in seconds in a medium of the given dielectric constant.
        /// </summary>
        public static double ConvertDistanceToTimeMKS(double distance, double dielectric)
        {
            return distance * Math.Sqrt(dielectric) / SpeedOfLight;
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Scales the value into the prefix range of its unit and gives the prefixed unit text.
        /// </summary>
        private static double Scale(double value, Terminator.TerminatorType type, out string unit)
        {
            bool usesPrefix;
            string baseUnit = GetUnit(type, out usesPrefix);
            if (!usesPrefix || value == 0.0 || double.IsNaN(value) || double.IsInfinity(value))
            {
                unit = baseUnit;
                return value;
            }
            double magnitude = Math.Abs(value);
            int index = PrefixFactors.Length - 1;
            for (int i = 0; i < PrefixFactors.Length; i++)
            {
                if (magnitude >= PrefixFactors[i] * 0.9999999995)
                {
                    index = i;
                    break;
                }
            }
            unit = PrefixNames[index] + baseUnit;
            return value / PrefixFactors[index];
        }

        /// <summary>
        /// Unit text of a terminator type and whether it takes an SI prefix.
        /// </summary>
        private static string GetUnit(Terminator.TerminatorType type, out bool usesPrefix)
        {
            usesPrefix = false;
            switch (type)
            {
                case Terminator.TerminatorType.Hertz:
                case Terminator.TerminatorType.Hz:
                case Terminator.TerminatorType.FREQ:
                case Terminator.TerminatorType.Freq:
                    usesPrefix = true;
                    return "Hz";
                case Terminator.TerminatorType.Sec:
                    usesPrefix = true;
                    return "s";
                case Terminator.TerminatorType.Volts:
                    usesPrefix = true;
                    return "V";
                case Terminator.TerminatorType.Ohm:
                case Terminator.TerminatorType.Impedance:
                    usesPrefix = true;
                    return "\u03A9";
                case Terminator.TerminatorType.dB:
                case Terminator.TerminatorType.Decibels:
                case Terminator.TerminatorType.DB_v40:
                case Terminator.TerminatorType.DB_v80:
                    return "dB";
                case Terminator.TerminatorType.dBm:
                case Terminator.TerminatorType.DBm:
                case Terminator.TerminatorType.Dbm:
                case Terminator.TerminatorType.CmplxdBm:
                    return "dBm";
                case Terminator.TerminatorType.Deg:
                case Terminator.TerminatorType.DegSign_v180:
                case Terminator.TerminatorType.DegSign_v360:
                    return "\u00B0";
                case Terminator.TerminatorType.DegC:
                case Terminator.TerminatorType.Celsius:
                    return "\u00B0C";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Number of decimals a unit is shown with by default.
        /// </summary>
        private static int GetPredefinedDecimalPlaces(Terminator.TerminatorType type)
        {
            switch (type)
            {
                case Terminator.TerminatorType.Hertz:
                case Terminator.TerminatorType.Hz:
                case Terminator.TerminatorType.FREQ:
                case Terminator.TerminatorType.Freq:
                    return 6;
                case Terminator.TerminatorType.DataPoint:
                case Terminator.TerminatorType.Index:
                case Terminator.TerminatorType.Dac:
                    return 0;
                default:
                    return 3;
            }
        }

        private static string Compose(string number, string unit)
        {
            return unit.Length == 0 ? number : number + " " + unit;
        }
        #endregion
    }
}
