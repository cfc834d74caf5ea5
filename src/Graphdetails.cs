/*
 * Maps a graph type and a trace number to the settings for one or two output columns. These are a
 * graph label, a column count, two pad values, two composite format strings, two column names, and
 * a GraphDither value that marks which columns are in use. All the work happens in the
 * constructor. It picks the settings in one switch, turns the two format codes into strings
 * through type2string, and then appends the trace number to whichever names are non-empty. After
 * that the public fields are read directly, and nothing in the class changes them again.
 */
namespace VallaLio.Impl
{
    internal class graphdetails
    {
        /// <summary>
        /// Count of populated columns: 2 when both names are set, 1 when only one is, and 0 in the
        /// fallback branch.
        /// </summary>
        public int numelements;
        /// <summary>
        /// Pad for the first column: 14 whenever the first name is set, and 0 when that column is
        /// unused, as for PHASE or IMAG.
        /// </summary>
        public int firstpad;
        /// <summary>
        /// Pad for the second column: 12 when the second name is PHASE, 14 for every other used
        /// second column, and 0 when the second column is unused.
        /// </summary>
        public int secondpad;
        /// <summary>
        /// Dotted label of the graph type, set in every branch; types without their own case get
        /// NO.DISPLAY.TYPE.
        /// </summary>
        public string strgraph = "";
        /// <summary>
        /// Composite format for the first column's value, or an empty string when that column is
        /// unused.
        /// </summary>
        public string firstformat = "";
        public string secondformat = "";
        /// <summary>
        /// Column names. After construction each non-empty name ends with the trace number, and a
        /// PHASE name also ends in .DEG.
        /// </summary>
        public string firstname = "";
        public string secondname = "";
        /// <summary>
        /// FIRST, SECOND or BOTH matches which of the two names is non-empty. NONE comes only from
        /// the fallback branch.
        /// </summary>
        public ObneTec.MTEnum.GraphDither dither;

        /// <summary>
        /// Fills every field from gtype and trace. The trace number affects only the two names.
        /// </summary>
        public graphdetails(ObneTec.MTEnum.GraphTypeEnum gtype, int trace)
        {
            // Local format codes for type2string: 1 yields an E6 format and 2 an F7 format. Code 3
            // has no case there, so it yields the empty string used for an unused column.
            int numeric = 1;
            int realimag = 2;
            int reserved = 3;
            // Every branch, default included, assigns both codes, so these starting zeros never
            // reach type2string.
            int format1 = 0;
            int format2 = 0;

            // Each branch assigns the seven fields other than the two format strings, plus both
            // format codes. A new graph type needs the same full set, or the missing fields keep
            // their initial values.
            switch (gtype)
            {
                // Single first-column layout: E6 format, pad 14, and an empty second column. SWR,
                // LINMAG, REAL, AMPM, AMAM, IMPEDANCE_REAL and IMPEDANCE_MAG follow the same
                // pattern with their own labels and names.
                case ObneTec.MTEnum.GraphTypeEnum.LOGMAG:
                    numelements = 1;
                    firstpad = 14;
                    secondpad = 0;
                    format1 = numeric;
                    format2 = reserved;
                    strgraph = "LOGMAG";
                    firstname = "LOGMAG";
                    secondname = "";
                    dither = ObneTec.MTEnum.GraphDither.FIRST;
                    break;
                // Second-column-only layout: the first column is empty with pad 0, and the phase
                // uses the F7 format with pad 12. GROUPDELAY, IMAG and IMPEDANCE_IMAG also use
                // only the second column, but with E6 and pad 14.
                case ObneTec.MTEnum.GraphTypeEnum.PHASE:
                    numelements = 1;
                    firstpad = 0;
                    secondpad = 12;
                    format1 = reserved;
                    format2 = realimag;
                    strgraph = "PHASE";
                    firstname = "";
                    secondname = "PHASE";
                    dither = ObneTec.MTEnum.GraphDither.SECOND;
                    break;
                // Two-column magnitude and phase: E6 magnitude with pad 14 and F7 phase with pad
                // 12. The polar, LINMAG_PHASE, LINPHASESA, LINPHASESI, LOGMAGSA and LOGMAGSI cases
                // reuse this layout and differ only in label and first name.
                case ObneTec.MTEnum.GraphTypeEnum.LOGMAG_PHASE:
                    numelements = 2;
                    firstpad = 14;
                    secondpad = 12;
                    format1 = numeric;
                    format2 = realimag;
                    strgraph = "LOGMAG.PHASE";
                    firstname = "LOGMAG";
                    secondname = "PHASE";
                    dither = ObneTec.MTEnum.GraphDither.BOTH;
                    break;
                case ObneTec.MTEnum.GraphTypeEnum.SWR:
                    numelements = 1;
                    firstpad = 14;
                    secondpad = 0;
                    format1 = numeric;
                    format2 = reserved;
                    strgraph = "SWR";
                    firstname = "SWR";
                    secondname = "";
                    dither = ObneTec.MTEnum.GraphDither.FIRST;
                    break;
                case ObneTec.MTEnum.GraphTypeEnum.GROUPDELAY:
                    numelements = 1;
                    firstpad = 0;
                    secondpad = 14;
                    format1 = reserved;
                    format2 = numeric;
                    strgraph = "GROUP.DELAY";
                    firstname = "";
                    secondname = "GROUPDELAY";
                    dither = ObneTec.MTEnum.GraphDither.SECOND;
                    break;
                // POWEROUT and POWERIN are single first-column graphs. They use the F7 format
                // instead of E6 but keep pad 14.
                case ObneTec.MTEnum.GraphTypeEnum.POWEROUT:
                    numelements = 1;
                    firstpad = 14;
                    secondpad = 0;
                    format1 = realimag;
                    format2 = reserved;
                    strgraph = "POWER.OUT";
                    firstname = "POWEROUT";
                    secondname = "";
                    dither = ObneTec.MTEnum.GraphDither.FIRST;
                    break;
                case ObneTec.MTEnum.GraphTypeEnum.POWERIN:
                    numelements = 1;
                    firstpad = 14;
                    secondpad = 0;
                    format1 = realimag;
                    format2 = reserved;
                    strgraph = "POWER.IN";
                    firstname = "POWERIN";
                    secondname = "";
                    dither = ObneTec.MTEnum.GraphDither.FIRST;
                    break;
                // Both polar linear enum values share one branch, so they give identical settings,
                // including the POLAR.LIN.PHASE label. The two polar log values below do the same
                // with POLAR.LOG.PHASE.
                case ObneTec.MTEnum.GraphTypeEnum.POLAR_LIN_MLIN_PHASE:
                case ObneTec.MTEnum.GraphTypeEnum.POLAR_LIN_PHASE:
                    numelements = 2;
                    firstpad = 14;
                    secondpad = 12;
                    format1 = numeric;
                    format2 = realimag;
                    strgraph = "POLAR.LIN.PHASE";
                    firstname = "LINMAG";
                    secondname = "PHASE";
                    dither = ObneTec.MTEnum.GraphDither.BOTH;
                    break;
                case ObneTec.MTEnum.GraphTypeEnum.POLAR_LOG_MLOG_PHASE:
                case ObneTec.MTEnum.GraphTypeEnum.POLAR_LOG_PHASE:
                    numelements = 2;
                    firstpad = 14;
                    secondpad = 12;
                    format1 = numeric;
                    format2 = realimag;
                    strgraph = "POLAR.LOG.PHASE";
                    firstname = "LOGMAG";
                    secondname = "PHASE";
                    dither = ObneTec.MTEnum.GraphDither.BOTH;
                    break;
                case ObneTec.MTEnum.GraphTypeEnum.LINMAG:
                    numelements = 1;
                    firstpad = 14;
                    secondpad = 0;
                    format1 = numeric;
                    format2 = reserved;
                    strgraph = "LINMAG";
                    firstname = "LINMAG";
                    secondname = "";
                    dither = ObneTec.MTEnum.GraphDither.FIRST;
                    break;

                case ObneTec.MTEnum.GraphTypeEnum.LINMAG_PHASE:

                    numelements = 2;
                    firstpad = 14;
                    secondpad = 12;
                    format1 = numeric;
                    format2 = realimag;
                    strgraph = "LINMAG.PHASE";
                    firstname = "LINMAG";
                    secondname = "PHASE";
                    dither = ObneTec.MTEnum.GraphDither.BOTH;
                    break;
                case ObneTec.MTEnum.GraphTypeEnum.REAL:
                    numelements = 1;
                    firstpad = 14;
                    secondpad = 0;
                    format1 = numeric;
                    format2 = reserved;
                    strgraph = "REAL";
                    firstname = "REAL";
                    secondname = "";
                    dither = ObneTec.MTEnum.GraphDither.FIRST;
                    break;
                case ObneTec.MTEnum.GraphTypeEnum.IMAG:
                    numelements = 1;
                    firstpad = 0;
                    secondpad = 14;
                    format1 = reserved;
                    format2 = numeric;
                    strgraph = "IMAG";
                    firstname = "";
                    secondname = "IMAG";
                    dither = ObneTec.MTEnum.GraphDither.SECOND;
                    break;
                // Real and imaginary parts both use E6 with pad 14. The admittance and impedance
                // Smith charts, REALIMAGSA, REALIMAGSI and IMPEDANCE_RIMAG share this layout with
                // their own names.
                case ObneTec.MTEnum.GraphTypeEnum.REAL_IMAG:
                    numelements = 2;
                    firstpad = 14;
                    secondpad = 14;
                    format1 = numeric;
                    format2 = numeric;
                    strgraph = "REAL.IMAG";
                    firstname = "REAL";
                    secondname = "IMAG";
                    dither = ObneTec.MTEnum.GraphDither.BOTH;
                    break;
                case ObneTec.MTEnum.GraphTypeEnum.AMPM:
                    numelements = 1;
                    firstpad = 14;
                    secondpad = 0;
                    format1 = numeric;
                    format2 = reserved;
                    strgraph = "AMPM";
                    firstname = "AMPM";
                    secondname = "";
                    dither = ObneTec.MTEnum.GraphDither.FIRST;
                    break;
                
                // The admittance chart names its columns CONDUCTANCE and SUSCEPTANCE, while the
                // impedance chart further down uses RESISTANCE and REACTANCE.
                case ObneTec.MTEnum.GraphTypeEnum.ADMITTANCE_CHART:
                    numelements = 2;
                    firstpad = 14;
                    secondpad = 14;
                    format1 = numeric;
                    format2 = numeric;
                    strgraph = "SMITH.ADMITTANCE";
                    firstname = "CONDUCTANCE";
                    secondname = "SUSCEPTANCE";
                    dither = ObneTec.MTEnum.GraphDither.BOTH;
                    break;
                case ObneTec.MTEnum.GraphTypeEnum.LINPHASESA:
                    numelements = 2;
                    firstpad = 14;
                    secondpad = 12;
                    format1 = numeric;
                    format2 = realimag;
                    strgraph = "LIN.PHASE[SA]";
                    firstname = "LINMAG";
                    secondname = "PHASE";
                    dither = ObneTec.MTEnum.GraphDither.BOTH;
                    break;
                // Unlike the single-column LOGMAG, LOGMAGSA has two columns and adds a PHASE
                // column. LOGMAGSI below does the same.
                case ObneTec.MTEnum.GraphTypeEnum.LOGMAGSA:
                    numelements = 2;
                    firstpad = 14;
                    secondpad = 12;
                    format1 = numeric;
                    format2 = realimag;
                    strgraph = "LOG.MAG[SA]";
                    firstname = "LOGMAG";
                    secondname = "PHASE";
                    dither = ObneTec.MTEnum.GraphDither.BOTH;
                    break;
                case ObneTec.MTEnum.GraphTypeEnum.REALIMAGSA:
                    numelements = 2;
                    firstpad = 14;
                    secondpad = 14;
                    format1 = numeric;
                    format2 = numeric;
                    strgraph = "REAL.IMAG[SA]";
                    firstname = "REAL";
                    secondname = "IMAG";
                    dither = ObneTec.MTEnum.GraphDither.BOTH;
                    break;
                case ObneTec.MTEnum.GraphTypeEnum.IMPEDANCE_CHART:
                    numelements = 2;
                    firstpad = 14;
                    secondpad = 14;
                    format1 = numeric;
                    format2 = numeric;
                    strgraph = "SMITH.IMPEDANCE";
                    firstname = "RESISTANCE";
                    secondname = "REACTANCE";
                    dither = ObneTec.MTEnum.GraphDither.BOTH;
                    break;

                case ObneTec.MTEnum.GraphTypeEnum.LINPHASESI:
                    numelements = 2;
                    firstpad = 14;
                    secondpad = 12;
                    format1 = numeric;
                    format2 = realimag;
                    strgraph = "LIN.PHASE[SI]";
                    firstname = "LINMAG";
                    secondname = "PHASE";
                    dither = ObneTec.MTEnum.GraphDither.BOTH;
                    break;
                case ObneTec.MTEnum.GraphTypeEnum.LOGMAGSI:
                    numelements = 2;
                    firstpad = 14;
                    secondpad = 12;
                    format1 = numeric;
                    format2 = realimag;
                    strgraph = "LOG.MAG[SI]";
                    firstname = "LOGMAG";
                    secondname = "PHASE";
                    dither = ObneTec.MTEnum.GraphDither.BOTH;
                    break;
                case ObneTec.MTEnum.GraphTypeEnum.REALIMAGSI:
                    numelements = 2;
                    firstpad = 14;
                    secondpad = 14;
                    format1 = numeric;
                    format2 = numeric;
                    strgraph = "REAL.IMAG[SI]";
                    firstname = "REAL";
                    secondname = "IMAG";
                    dither = ObneTec.MTEnum.GraphDither.BOTH;
                    break;

                // The labelled first column holds the resistance in scientific notation, like the
                // other impedance graphs.
                case ObneTec.MTEnum.GraphTypeEnum.IMPEDANCE_REAL:
                    numelements = 1;
                    firstpad = 14;
                    secondpad = 0;
                    format1 = numeric;
                    format2 = reserved;
                    strgraph = "IMPEDANCE.REAL";
                    firstname = "RESISTANCE";
                    secondname = "";
                    dither = ObneTec.MTEnum.GraphDither.FIRST;
                    break;
                // Here secondpad is assigned after the names. The order inside a branch does not
                // matter, because nothing reads these values until the switch ends.
                case ObneTec.MTEnum.GraphTypeEnum.IMPEDANCE_RIMAG:
                    numelements = 2;
                    firstpad = 14;
                    format1 = numeric;
                    format2 = numeric;
                    strgraph = "IMPEDANCE.RIM";
                    firstname = "RESISTANCE";
                    secondname = "REACTANCE";
                    secondpad = 14;
                    dither = ObneTec.MTEnum.GraphDither.BOTH;
                    break;
                case ObneTec.MTEnum.GraphTypeEnum.IMPEDANCE_IMAG:
                    numelements = 1;
                    firstpad = 0;
                    secondpad = 14;
                    format1 = reserved;
                    format2 = numeric;
                    strgraph = "IMPEDANCE.IMAG";
                    firstname = "";
                    secondname = "REACTANCE";
                    dither = ObneTec.MTEnum.GraphDither.SECOND;
                    break;
                case ObneTec.MTEnum.GraphTypeEnum.IMPEDANCE_MAG:
                    numelements = 1;
                    firstpad = 14;
                    secondpad = 0;
                    format1 = numeric;
                    format2 = reserved;
                    strgraph = "IMPEDANCE.MAG";
                    firstname = "IMPEDANCE";
                    secondname = "";
                    dither = ObneTec.MTEnum.GraphDither.FIRST;
                    break;
                case ObneTec.MTEnum.GraphTypeEnum.AMAM:
                    numelements = 1;
                    firstpad = 14;
                    secondpad = 0;
                    format1 = numeric;
                    format2 = reserved;
                    strgraph = "AMAM";
                    firstname = "AMAM";
                    secondname = "";
                    dither = ObneTec.MTEnum.GraphDither.FIRST;
                    break;
                // Any GraphTypeEnum value without its own case lands here, including an integer
                // cast to the enum that matches no member. The result is zero columns, both
                // formats empty, no names, and NONE.
                default:
                    numelements = 0;
                    firstpad = 0;
                    secondpad = 0;
                    format1 = reserved;
                    format2 = reserved;
                    strgraph = "NO.DISPLAY.TYPE";
                    firstname = "";
                    secondname = "";
                    dither = ObneTec.MTEnum.GraphDither.NONE;
                    break;
            }

            // Formats are resolved once after the switch, so the code-to-string mapping lives in
            // one place. For example, LOGMAG_PHASE gives firstformat {0,0:E6} and secondformat
            // {0,0:F7}.
            firstformat = type2string(format1);
            secondformat = type2string(format2);

            // The suffix is added only to non-empty names, so an unused column keeps an empty name
            // rather than a bare trace number. For example, SWR with trace 3 gives firstname SWR3,
            // and secondname stays empty.
            if (firstname != "")
            {
                firstname += trace.ToString();
            }

            if (secondname != "")
            {
                // The PHASE test must run before the suffix is appended, because afterwards the
                // name no longer equals PHASE. LOGMAG_PHASE with trace 2 yields PHASE2.DEG, while
                // REAL_IMAG with trace 2 yields IMAG2.
                if (secondname == "PHASE")
                {
                    secondname += trace.ToString();
                    secondname += ".DEG";
                }
                else
                    secondname += trace.ToString();
            }
        }

        /// <summary>
        /// Returns a composite format string with alignment 0, so the format itself adds no
        /// padding. With a period as decimal separator, code 1 formats 1234.5 as 1.234500E+003, and
        /// code 2 formats 12.5 as 12.5000000.
        /// </summary>
        private string type2string(int stringtype)
        {
            string t2s = "";

            switch (stringtype)
            {
                case 1:
                    t2s = "{0,0:E6}";
                    break;
                case 2:
                    t2s = "{0,0:F7}";
                    break;
                // Code 3 and any other unmatched code return an empty string; this method does not
                // throw.
                default:
                    t2s = "";
                    break;
            }
            return t2s;
        }
    }
}
