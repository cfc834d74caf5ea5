/*
 * Static helpers shared across the measurement code: file-name checks, parsing and comparing
 * firmware version numbers, tables from graph types to usage, group and y-axis unit kinds,
 * conversions among port, cal-port, transmission-port and calibration-type enums, snapping IF
 * bandwidths, density-based point counts, and resizing, sorting and de-duplicating lists in place.
 * The class has no fields, so every method works only on its arguments and on files it reads,
 * returning results directly or through ref parameters. Version handling is a chain:
 * ConvertVesuviusVersion renders a packed UInt32 as text, TruncateVesuviusVersionNum or
 * TruncateVersionNum parse such text into an IVersionBreakDown, and IsValidVesuviusVersion or
 * IsValidVersion compare those breakdowns. Frequency lists use -1 as an end marker:
 * SortAndDedupeFreqList writes it and CheckInRange stops at it. The two ReadHamConfig overloads
 * read boolean flags from HamConfig.xml in a Dependencies\Serialization subfolder.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using CenterSpace.NMath.Core;

namespace VallaLio.Impl
{
    /// <summary>
    /// HelperClass class that has general utilities specific for MT
    /// </summary>
    internal static class HelperFunctions
    {
        /// <summary>
        /// Returns false when the name is empty or only whitespace after trimming, and true
        /// otherwise. Only emptiness is tested, so characters a file system would reject still
        /// pass. A null argument throws a NullReferenceException at the Trim call.
        /// </summary>
        public static bool IsValidFileName(string tmp)
        {
            bool ret = true;

            string tmpTrim = tmp.Trim();
            // check for string length first
            if (tmpTrim.Length == 0 || tmpTrim == "")
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Requires a non-blank name and then an existing file at that path. File.Exists gets the
        /// untrimmed string, so leading or trailing spaces stay part of the checked path.
        /// File.Exists returns false for a directory, so a folder path is rejected.
        /// </summary>
        public static bool IsValidFile(string tmp)
        {
            bool ret = true;

            // check for string length first
            if (IsValidFileName(tmp))
            {
                if (System.IO.File.Exists(tmp))
                {
                    ret = true;
                }
                else
                {
                    ret = false;
                }
            }
            else
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Reports whether the list has more than 3000 unused capacity slots, the threshold the
        /// resizing helpers use before shrinking capacity. For example, Capacity 8192 with Count
        /// 5000 leaves 3192 spare and returns true; Count 6000 leaves 2192 and returns false.
        /// </summary>
        public static bool CallTrimExcess(List<FloatComplex> l)
        {
            bool ret = false;
            long count = l.Capacity - l.Count;
            if (count > 3000)
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Same 3000-slot spare-capacity test for float lists; overload resolution picks this
        /// version over the generic one for a List&lt;float&gt; argument.
        /// </summary>
        public static bool CallTrimExcess(List<float> l)
        {
            bool ret = false;
            long count = l.Capacity - l.Count;
            if (count > 3000)
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Generic form of the spare-capacity test for any element type. ComputeNewListSize calls
        /// it with an explicit type argument, so that call lands here even for float or
        /// FloatComplex lists.
        /// </summary>
        public static bool CallTrimExcess<t>(List<t> l)
        {
            bool ret = false;
            long count = l.Capacity - l.Count;
            if (count > 3000)
            {
                ret = true;
            }
            return ret;
        }


#region Port Specific Helper Function
        /// <summary>
        /// Treats every port as valid except Port5_1st3Port and Port5_2nd3Port, which return false;
        /// any other enum value returns true.
        /// </summary>
        public static bool IsPortValid(ObneTec.MTEnum.PortNumberEnum p)
        {
            bool ret = true;

            if (p == ObneTec.MTEnum.PortNumberEnum.Port5_1st3Port || p == ObneTec.MTEnum.PortNumberEnum.Port5_2nd3Port)
            {
                ret = false;
            }

            return ret;
        }
#endregion 

#region Helper Function pertaining to Measurement Engine
        /// <summary>
        /// Check if simulated data should be used and Check for phase lock mechanism
        /// </summary>
        /// <param name="useFakeMeasData">True if fake data should be used for development purposes to ignore real hardware.</param>
        /// <param name="bypassPhaseLckCheck">Used to bypass the phase lock mechanism that verifies lock status before reading data from the instrument.</param>
        public static bool ReadHamConfig(ref bool useFakeMeasData, ref bool bypassPhaseLckCheck)
        {
            // ret is never changed, so this overload returns false on every path. The two flags
            // come back only through the ref parameters, which keep their incoming values when the
            // file is absent.
            bool ret = false;
            string hamConfigPath = "";
            string tmpFilePath = "";

            // Builds the shared application-data folder path with a trailing backslash, which the
            // next steps strip before appending the relative config path.
            tmpFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\National Instruments\\RENROTIX\\";

            // LastIndexOf finds the trailing backslash just added, so Remove cuts only that one
            // character, and the config path becomes the folder followed by
            // Dependencies\Serialization\HamConfig.xml. If no backslash were found, hamConfigPath
            // would stay empty and File.Exists would return false.
            int separatorPos = tmpFilePath.LastIndexOf("\\");
            if (separatorPos != -1)
            {
                string tmpFolder = tmpFilePath.Remove(separatorPos, tmpFilePath.Length-separatorPos);
                hamConfigPath = tmpFolder + "\\Dependencies\\Serialization\\HamConfig.xml";
            }

            if (System.IO.File.Exists(hamConfigPath))
            {
                // Each flag is read with its own reader opened at the start of the file, so the
                // two elements can appear in either order. A single forward-only reader would miss
                // an element placed before the first one it looked for.
                using (System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(hamConfigPath))
                {
                    // Setting XmlResolver to null stops the reader from fetching external DTDs or
                    // entities that the file refers to.
                    reader.XmlResolver = null;
                    reader.ReadToFollowing("useFakeMeasData");
                    // ReadElementContentAsBoolean parses XML Schema boolean text, so true, false,
                    // 1 and 0 are accepted, and it moves the reader past the element.
                    useFakeMeasData = reader.ReadElementContentAsBoolean();
                }

                using (System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(hamConfigPath))
                {
                    reader.XmlResolver = null;
                    reader.ReadToFollowing("bypassPhaseLckCheck");
                    bypassPhaseLckCheck = reader.ReadElementContentAsBoolean();
                }
            }

            return ret;
        }

        /// <summary>
        /// Check if simulated data should be used
        /// </summary>
        /// <returns>True if simulated data should be used</returns>
        public static bool ReadHamConfig(ObneTec.MTEnum.RENROTIXModel enumRENROTIXModel)
        {
            // Only the U2000 and ZX models look under the common application data folder; every
            // other model looks in the folder of the running executable.
            bool ret = false;
            string hamConfigPath = "";
            string tmpFilePath = "";

            if ((enumRENROTIXModel == ObneTec.MTEnum.RENROTIXModel.eRENROTIX_U2000) ||
                enumRENROTIXModel == ObneTec.MTEnum.RENROTIXModel.eRENROTIX_ZX)
            {
                tmpFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\National Instruments\\RENROTIX\\";
            }
            else
            {
                // Appending a backslash keeps both branches in the same shape, so the
                // strip-and-append steps below work the same way. StartupPath plus backslash
                // becomes StartupPath followed by the relative
                // Dependencies\Serialization\HamConfig.xml path.
                tmpFilePath = Application.StartupPath + "\\";
            }

            int separatorPos = tmpFilePath.LastIndexOf("\\");
            if (separatorPos != -1)
            {
                string tmpFolder = tmpFilePath.Remove(separatorPos, tmpFilePath.Length - separatorPos);
                hamConfigPath = tmpFolder + "\\Dependencies\\Serialization\\HamConfig.xml";
            }

            // When the file is missing, the method returns false, which is the same result as an
            // explicit false in the file.
            if (System.IO.File.Exists(hamConfigPath))
            {
                using (System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(hamConfigPath))
                {
                    reader.XmlResolver = null;
                    // Reads only the useSimulatedData element; the flags read by the ref overload
                    // are not looked at here.
                    reader.ReadToFollowing("useSimulatedData");
                    ret = reader.ReadElementContentAsBoolean();
                }
            }

            return ret;
        }

        /// <summary>
        /// Unpacks a version word into bit fields and formats it into niosVer: Major from bits
        /// 24-31, Depth from 20-23, Minor from 16-19, a two-bit Trust code from 14-15 and Release
        /// from 0-9. Bits 10-13 are not read. For 0x01230005 the fields are Major 1, Depth 2, Minor
        /// 3, Trust 0 and Release 5.
        /// </summary>
        public static void ConvertVesuviusVersion(ref string niosVer, UInt32 verName, bool includePhase)
        {
            UInt32 Major = (verName >> 24) & 0xFF;
            UInt32 Depth = (verName >> 20) & 0xF;
            UInt32 Minor = (verName >> 16) & 0xF;
            UInt32 Trust = (verName >> 14) & 0x3;
            UInt32 Release = (verName >> 0) & 0x3FF;
            char TrustCh;

            // Trust maps 0 to d, 1 to a, 2 to b and 3 to f. The 0x3 mask keeps Trust within 0-3,
            // so the default arm is never reached. These four letters are the ones isAlphabet
            // accepts and TruncateVesuviusVersionNum splits on.
            switch (Trust)
            {
                case 0: TrustCh = 'd'; break;
                case 1: TrustCh = 'a'; break;
                case 2: TrustCh = 'b'; break;
                case 3: TrustCh = 'f'; break;
                default: TrustCh = 'd'; break;
            }

            // With includePhase, the example word gives 1.2.3d5, which TruncateVesuviusVersionNum
            // can parse back. Without it, the result is Major, a dot, then Minor and Release with
            // no separator and no Depth, so the same word gives 1.35.
            if (includePhase)
            {
                niosVer = Major.ToString() + "." + Depth.ToString() + "." + Minor.ToString() + TrustCh + Release.ToString();
            }
            else
            {
                niosVer = Major.ToString() + "." + Minor.ToString() + Release.ToString();
            }
        }

        /// <summary>
        /// Parses text in the form ConvertVesuviusVersion makes with includePhase into
        /// versionBreakDown, splitting on the dot and on each of the letters d, a, b and f. For
        /// example, 1.2.3d5 splits into 1, 2, 3 and 5, giving Major 1, Minor 2, Maint 3, ReleaseNum
        /// 5 and Phase d.
        /// </summary>
        public static bool TruncateVesuviusVersionNum(string version, bool is100KMode, IVersionBreakDown versionBreakDown, ObneTec.MTEnum.InstrumentType instrType)
        {
            bool ret = true;
            int totElelemnt = 4;
            string delimitingChars = ".dabfd";
            char[] delimiter = delimitingChars.ToCharArray();

            // Exactly four parts are required; any other count returns false before
            // versionBreakDown is touched, so the object is unchanged on failure. A string without
            // the letter, such as 1.35, splits into two parts and is rejected.
            string[] splitedVer = version.Split(delimiter);
            if(splitedVer.Length < totElelemnt || splitedVer.Length > totElelemnt)
            {
                ret = false;
                return ret;
            }
            bool findit=false;
            bool phaseFound=false;
            bool alphaFound = false;
            // Each part keeps only its digits, so stray characters inside a part are dropped
            // rather than rejected, and an empty part yields 0.
            versionBreakDown.Major = GetDigitFromString(splitedVer[0], ref findit);
            versionBreakDown.Minor = GetDigitFromString(splitedVer[1], ref findit);
            versionBreakDown.Maint = GetDigitFromString(splitedVer[2], ref findit);
            // Phase is taken from the whole version string, not from one part, and
            // GetAlphabetFromString returns the last of a, b, d or f it meets.
            versionBreakDown.Phase = GetAlphabetFromString(version, ref alphaFound);
            versionBreakDown.ReleaseNum = GetDigitFromString(splitedVer[3], ref phaseFound);
            versionBreakDown.Is100KSetup = is100KMode;
            versionBreakDown.InstrumentType = instrType;
            // Returns true whenever four parts were found, whether or not each part contained any
            // digits.
            return true;
        }

        /// <summary>
        /// Parses a three-part dotted version such as 2.1.b7 into versionBreakDown: Major 2, Minor
        /// 1, and both Phase b and ReleaseNum 7 from the third part. It writes Major, Minor, Phase,
        /// ReleaseNum and Is100KSetup only.
        /// </summary>
        public static bool TruncateVersionNum(string version, bool is100KMode, IVersionBreakDown versionBreakDown, ObneTec.MTEnum.InstrumentType instrType)
        {
            bool ret = true;
            int totElelemnt = 3;
            string delimitingChars = ".";
            char[] delimiter = delimitingChars.ToCharArray();

            string[] splitedVer = version.Split(delimiter);
            if(splitedVer.Length < totElelemnt || splitedVer.Length > totElelemnt)
            {
                ret = false;
                return ret;
            }
            bool findit=false;
            bool phaseFound=false;
            versionBreakDown.Major = GetDigitFromString(splitedVer[0], ref findit);
            versionBreakDown.Minor = GetDigitFromString(splitedVer[1], ref findit);
            // The third part holds the phase letter and the release digits together, so it is
            // scanned twice: once for the last of a, b, d or f, and once for all digits. A third
            // part with no letter leaves Phase as the null character.
            versionBreakDown.Phase = GetAlphabetFromString(splitedVer[2], ref phaseFound);
            versionBreakDown.ReleaseNum = GetDigitFromString(splitedVer[2], ref phaseFound);
            versionBreakDown.Is100KSetup = is100KMode;
            return true;
        }

        /// <summary>
        /// Collects every ASCII digit of item in order, skipping all other characters, and converts
        /// the result with Convert.ToInt32; 1x2 gives 12 and b07 gives 7. digitFound is reset to
        /// false first and set when any digit is seen; with no digits the result is 0. A digit run
        /// beyond Int32 range throws OverflowException, and a null item throws at item.Length.
        /// </summary>
        public static int GetDigitFromString(string item, ref bool digitFound)
        {
            StringBuilder tmpSt = new StringBuilder();
            int retVal=0;
            digitFound=false;
            int index=0;
            for(int i=0; i<item.Length; ++i)
            {
                if(true == isDigit(item[i]))
                {
                    digitFound=true;
                    // Inserting at a running index that equals the builder's length is the same as
                    // appending, so the digits keep their order.
                    tmpSt.Insert(index++, item[i]);
                }
            }
            if(digitFound)
            {
                // convert to integer
                retVal = System.Convert.ToInt32(tmpSt.ToString());
            }
            return retVal;
        }

        /// <summary>
        /// Scans the whole string and returns the last character that isAlphabet accepts, so
        /// 1.2.3d5 gives d. With no match it returns the null character and leaves alphabetFound
        /// false.
        /// </summary>
        public static char GetAlphabetFromString(string item, ref bool alphabetFound)
        {
            char alphabet='\0';
            alphabetFound=false;
            int index =  0;
            for(int i=0; i<item.Length; ++i)
            {
                if(true == isAlphabet(item[i]))
                {
                    alphabetFound = true;
                    alphabet = item[i];
                    index++;
                }
            }
            return alphabet;
        }

        /// <summary>
        /// Checks a recalled version against the current one and the PC-side last compatible one,
        /// testing each field on its own rather than as an ordered triple. Major and Minor of
        /// recalled must each lie from pcLastCompatible up to current, inclusive. Phase letters are
        /// not compared at all.
        /// </summary>
        public static bool IsValidVesuviusVersion(
            IVersionBreakDown current,
            IVersionBreakDown recalled,
            IVersionBreakDown pcLastCompatible,
            IVersionBreakDown fwLastCompatible)
        {
            // Current version should be greater than recalled version
            // if not - incompatible instrument state or in sufficiant data to verify
            if (recalled.Major > current.Major) // for now alphabet is skipped after "." since no alphabet is used for major and minor
            {
                return false;
            }

            // check if last compatible hardware/firmware is greater than recalled version
            if (recalled.Major < pcLastCompatible.Major) // for now alphabet is skipped after "." since no alphabet is used for major and minor
            {
                return false;
            }

            // Minor is compared without regard to Major, against the same two bounds that Major
            // was held to.
            if (recalled.Minor > current.Minor)
            {
                return false;
            }

            // check if last compatible hardware/firmware is greater than recalled version
            if (recalled.Minor < pcLastCompatible.Minor)
            {
                return false;
            }

            // if it is, we need to modify this check with respect of the alphabet
            if (recalled.ReleaseNum > current.ReleaseNum)
            {
                // release number is only used because no alphabet is used during rev labeling 
                // check to see if the FW has increased its last compatible version. We use last FW number
                if (fwLastCompatible.ReleaseNum != pcLastCompatible.ReleaseNum)
                {
                    // give back incompatible instrument
                    return false;
                }
                
            }
            else if (recalled.ReleaseNum < pcLastCompatible.ReleaseNum)
            {
                return false;
            }           

            // Reached when Major and Minor are in range and ReleaseNum passes. ReleaseNum passes
            // in two ways: recalled is above current and the firmware and PC last compatible
            // release numbers match, or recalled is at most current and at least pcLastCompatible.
            // For example, current 10, recalled 12 and both last compatible 5 gives true; a
            // firmware value of 8 gives false.
            return true;
        }

        /// <summary>
        /// Compares versions in order Major, Minor, ReleaseNum and returns as soon as a field
        /// settles the result. A recalled version newer than current fails. One older in Major or
        /// Minor passes at once, before the instrument type, lastCompatible and incompatiableMode
        /// steps, so incompatiableMode keeps its incoming value then. The instrument type must
        /// match only when Major and Minor are equal.
        /// </summary>
        public static bool IsValidVersion(
            IVersionBreakDown current,
            IVersionBreakDown recalled,
            IVersionBreakDown lastCompatible,
            ref bool incompatiableMode)
        {
            //Major
            //Compare current and recalled states
            if (recalled.Major > current.Major)
            {
                return false;
            }
            // Example: current 3.1.0 with recalled 2.9.9 returns true here without looking at
            // Minor or ReleaseNum.
            if (recalled.Major < current.Major)
            {
                return true;
            }

            //Minor
            //Compare current and recalled states
            if (recalled.Minor > current.Minor)
            {
                return false;
            }
            if (recalled.Minor < current.Minor)
            {
                return true;
            }

            //ReleaseNum
            //Compare current and recalled states
            if (recalled.ReleaseNum > current.ReleaseNum)
            {
                // Reached only with equal Major and Minor: a recalled ReleaseNum above current
                // fails, while an equal or lower one goes on to the later checks.
                return false;
            }

            //InstrumentType must be identical to current instrument connected
            if (recalled.InstrumentType != current.InstrumentType)
            {
                return false;
            }

            //Compare last compatible and recalled states.
            if (lastCompatible.Major > recalled.Major)
            {
                // lastCompatible is compared with recalled in the same ordered way, so a recalled
                // version older than lastCompatible fails. With lastCompatible 3.1.2 and recalled
                // 3.1.5, every step passes and flow reaches the 100K comparison.
                return false;
            }
            if (lastCompatible.Major < recalled.Major)
            {
                return true;
            }
            if (lastCompatible.Minor > recalled.Minor)
            {
                return false;
            }
            if (lastCompatible.Minor < recalled.Minor)
            {
                return true;
            }
            //Compare last compatible and recalled states
            if (lastCompatible.ReleaseNum > recalled.ReleaseNum)
            {
                return false;
            }

            //IsIncompatible
            if (recalled.Is100KSetup != current.Is100KSetup)
            {
                // incompatiableMode is set true when the recalled and current 100K setups differ
                // and false when they match. The method returns true in both cases, leaving the
                // caller to act on the flag.
                incompatiableMode = true;
            }
            else
            {
                incompatiableMode = false;
            }

            return true;
        }

        /// <summary>
        /// Accepts only ASCII 0 to 9; other Unicode digits return false, unlike char.IsDigit.
        /// </summary>
        public static bool isDigit(char val)
        {
            bool ret = false;
            switch (val)
            {
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':
                case '8':
                case '9':
                    ret = true;
                    break;
                default: ret = false; break;
            }
            return ret;
        }

        /// <summary>
        /// Accepts only the lowercase letters a, b, d and f, the four trust letters
        /// ConvertVesuviusVersion writes; uppercase and every other letter return false.
        /// </summary>
        public static bool isAlphabet(char val)
        {
            bool ret = false;
            switch (val)
            {
                case 'a':
                case 'b':
                case 'd':
                case 'f':
                    ret = true;
                    break;
                default: ret = false; break;
            }
            return ret;
        }

        /// <summary>
        /// Sorts graph types by data usage. The four listed single types give Sigle_Graph, and the
        /// linear magnitude pairs and all Smith chart variants give Double_Graph. Anything
        /// unlisted, such as Polar, VSWR or Group_Delay, stays Usage_Not_Set.
        /// </summary>
        public static ObneTec.MTEnum.DataUsage GetDataUsagePerGraphType(ObneTec.MTEnum.GraphTypeEnum type)
        {
            ObneTec.MTEnum.DataUsage ret = ObneTec.MTEnum.DataUsage.Usage_Not_Set;
            switch (type)
            {
                case ObneTec.MTEnum.GraphTypeEnum.Phase:
                case ObneTec.MTEnum.GraphTypeEnum.Impedance:
                case ObneTec.MTEnum.GraphTypeEnum.Log_Mag:
                case ObneTec.MTEnum.GraphTypeEnum.Real:
                    ret = ObneTec.MTEnum.DataUsage.Sigle_Graph;
                    break;
                case ObneTec.MTEnum.GraphTypeEnum.Log_Mag_and_Real:
                case ObneTec.MTEnum.GraphTypeEnum.Log_Mag_and_Phase:
                case ObneTec.MTEnum.GraphTypeEnum.Linear_Mag_and_Phase:
                case ObneTec.MTEnum.GraphTypeEnum.Linear_Mag_and_Real:
                case ObneTec.MTEnum.GraphTypeEnum.SmithChart_ADM:
                case ObneTec.MTEnum.GraphTypeEnum.SmithChart_AMP:
                case ObneTec.MTEnum.GraphTypeEnum.SmithChart_Y:
                case ObneTec.MTEnum.GraphTypeEnum.SmithChart_ZX:
                case ObneTec.MTEnum.GraphTypeEnum.Inverted_SmithChart_ADM:
                case ObneTec.MTEnum.GraphTypeEnum.Inverted_SmithChart_AMP:
                case ObneTec.MTEnum.GraphTypeEnum.Inverted_SmithChart_Y:
                case ObneTec.MTEnum.GraphTypeEnum.Inverted_SmithChart_ZX:
                case ObneTec.MTEnum.GraphTypeEnum.SmithChart_YX:
                case ObneTec.MTEnum.GraphTypeEnum.SmithChart_Z:
                case ObneTec.MTEnum.GraphTypeEnum.Inverted_SmithChart_YX:
                case ObneTec.MTEnum.GraphTypeEnum.Inverted_SmithChart_Z:
                    ret = ObneTec.MTEnum.DataUsage.Double_Graph;
                    break;
                default: break;
            }
            return ret;
        }

        /// <summary>
        /// Splits the same double-graph types into CT_Linear for the four magnitude pairs and
        /// CT_SmithChart for the twelve Smith chart variants. Every other type, including the
        /// single-graph ones, returns Not_Set.
        /// </summary>
        public static ObneTec.MTEnum.GraphTypeGroup GetGraphTypeGroup(ObneTec.MTEnum.GraphTypeEnum type)
        {
            ObneTec.MTEnum.GraphTypeGroup ret = ObneTec.MTEnum.GraphTypeGroup.Not_Set;
            switch (type)
            {
                case ObneTec.MTEnum.GraphTypeEnum.Log_Mag_and_Real:
                case ObneTec.MTEnum.GraphTypeEnum.Log_Mag_and_Phase:
                case ObneTec.MTEnum.GraphTypeEnum.Linear_Mag_and_Phase:
                case ObneTec.MTEnum.GraphTypeEnum.Linear_Mag_and_Real:
                    ret = ObneTec.MTEnum.GraphTypeGroup.CT_Linear;
                    break;
                case ObneTec.MTEnum.GraphTypeEnum.SmithChart_ADM:
                case ObneTec.MTEnum.GraphTypeEnum.SmithChart_AMP:
                case ObneTec.MTEnum.GraphTypeEnum.SmithChart_Y:
                case ObneTec.MTEnum.GraphTypeEnum.SmithChart_ZX:
                case ObneTec.MTEnum.GraphTypeEnum.Inverted_SmithChart_ADM:
                case ObneTec.MTEnum.GraphTypeEnum.Inverted_SmithChart_AMP:
                case ObneTec.MTEnum.GraphTypeEnum.Inverted_SmithChart_Y:
                case ObneTec.MTEnum.GraphTypeEnum.Inverted_SmithChart_ZX:
                case ObneTec.MTEnum.GraphTypeEnum.SmithChart_YX:
                case ObneTec.MTEnum.GraphTypeEnum.SmithChart_Z:
                case ObneTec.MTEnum.GraphTypeEnum.Inverted_SmithChart_YX:
                case ObneTec.MTEnum.GraphTypeEnum.Inverted_SmithChart_Z:
                    ret = ObneTec.MTEnum.GraphTypeGroup.CT_SmithChart;
                    break;
                default: break;
            }
            return ret;

        }

        /// <summary>
        /// Returns the y-axis terminator kind for a single rectangular graph and sets useUpper,
        /// which is true except for Impedance. Unlisted types, such as the Smith chart variants,
        /// fall back to DB_v40 with useUpper true.
        /// </summary>
        public static ObneTec.Utilities.Terminator.TerminatorType GetYAxisUnitPerRectGraphType(ObneTec.MTEnum.GraphTypeEnum graphType, ref bool useUpper)
        {
            useUpper = true;
            ObneTec.Utilities.Terminator.TerminatorType ret = ObneTec.Utilities.Terminator.TerminatorType.DB_v40;

            switch (graphType)
            {
                case ObneTec.MTEnum.GraphTypeEnum.Polar:
                case ObneTec.MTEnum.GraphTypeEnum.Inverted_Polar:
                    ret = ObneTec.Utilities.Terminator.TerminatorType.Gamma;
                    break;
                case ObneTec.MTEnum.GraphTypeEnum.Impedance:
                    ret = ObneTec.Utilities.Terminator.TerminatorType.Impedance;
                    useUpper = false;
                    break;
                case ObneTec.MTEnum.GraphTypeEnum.Log_Mag_and_Imag:
                case ObneTec.MTEnum.GraphTypeEnum.Linear_Mag_and_Imag:
                case ObneTec.MTEnum.GraphTypeEnum.Linear_Mag:
                    ret = ObneTec.Utilities.Terminator.TerminatorType.DB_v80;
                    break;
                case ObneTec.MTEnum.GraphTypeEnum.Log_Mag:
                    ret = ObneTec.Utilities.Terminator.TerminatorType.DB_v80;
                    break;
                case ObneTec.MTEnum.GraphTypeEnum.Return_Loss:
                case ObneTec.MTEnum.GraphTypeEnum.VSWR:
                    ret = ObneTec.Utilities.Terminator.TerminatorType.DB_v40;
                    break;
                case ObneTec.MTEnum.GraphTypeEnum.Phase:
                case ObneTec.MTEnum.GraphTypeEnum.Unwrapped_Phase:
                    ret = ObneTec.Utilities.Terminator.TerminatorType.DegSign_v180;
                    break;
                case ObneTec.MTEnum.GraphTypeEnum.Group_Delay:
                case ObneTec.MTEnum.GraphTypeEnum.Imaginary:
                    ret = ObneTec.Utilities.Terminator.TerminatorType.Linear_v21;
                    break;
                case ObneTec.MTEnum.GraphTypeEnum.Real:
                    ret = ObneTec.Utilities.Terminator.TerminatorType.Linear_v21;
                    break;
                default: break;
            }
            return ret;
        }

        /// <summary>
        /// Mirrors the useUpper flag set in GetYAxisUnitPerRectGraphType for Impedance; any
        /// change to one must be made in the other.
        /// </summary>
        public static bool CheckIfUseUpperPerRectGraphType(ObneTec.MTEnum.GraphTypeEnum type)
        {
            // Every type other than Impedance returns true.
            bool ret = true;
            switch (type)
            {
                case ObneTec.MTEnum.GraphTypeEnum.Impedance:
                    ret = false;
                    break;
                default: break;
            }
            return ret;
        }
        /// <summary>
        /// Get Terminator Type to draw per graph type for the double graph settings.
        /// NOTE: The terminator is Y-Axis
        /// </summary>
        /// <param name="graphType">Graph type chosen for Double Graph</param>
        /// <param name="upper">Reference of TerminatorType type that represents the upper Y-Axis graph</param>
        /// <param name="lower">Reference of TerminatorType type that represents the lower Y-Axis graph</param>
        public static void GetYAxisUnitPerDoubleRectGraphType(ObneTec.MTEnum.GraphTypeEnum graphType, ref ObneTec.Utilities.Terminator.TerminatorType upper, ref ObneTec.Utilities.Terminator.TerminatorType lower)
        {
            //Default types
            upper = ObneTec.Utilities.Terminator.TerminatorType.DB_v40;
            // Both refs are overwritten on entry, so their incoming values are discarded. Types
            // other than the four linear pairs return DB_v40 above DegSign_v180.
            lower = ObneTec.Utilities.Terminator.TerminatorType.DegSign_v180;

            switch (graphType)
            {
                case ObneTec.MTEnum.GraphTypeEnum.Log_Mag_and_Phase:
                    upper = ObneTec.Utilities.Terminator.TerminatorType.DB_v80;
                    lower = ObneTec.Utilities.Terminator.TerminatorType.DegSign_v180;
                    break;

                // Linear_Mag_and_Phase gives DB_v80 for both axes. GetYAxisUnitPerGraphType
                // returns the same pair for this type, so the two tables must change together.
                case ObneTec.MTEnum.GraphTypeEnum.Linear_Mag_and_Phase:
                    upper = ObneTec.Utilities.Terminator.TerminatorType.DB_v80;
                    lower = ObneTec.Utilities.Terminator.TerminatorType.DB_v80;
                    break;

                case ObneTec.MTEnum.GraphTypeEnum.Log_Mag_and_Real:
                    upper = ObneTec.Utilities.Terminator.TerminatorType.DB_v40;
                    lower = ObneTec.Utilities.Terminator.TerminatorType.DegSign_v180;
                    break;

                case ObneTec.MTEnum.GraphTypeEnum.Linear_Mag_and_Real:
                    upper = ObneTec.Utilities.Terminator.TerminatorType.Linear_v21;
                    lower = ObneTec.Utilities.Terminator.TerminatorType.Linear_v21;
                    break;

                default: break;
            }
        }

        public static void GetYAxisUnitPerCircularGraphType(ObneTec.MTEnum.GraphTypeEnum graphType, ref ObneTec.Utilities.Terminator.TerminatorType upper, ref ObneTec.Utilities.Terminator.TerminatorType lower)
        {
            //Default types
            upper = ObneTec.Utilities.Terminator.TerminatorType.DegSign_v360;
            // Both refs are overwritten first. A type not listed below gets DegSign_v360 above
            // DegSign_v180, which differs from the DB_v40 default of the other y-axis methods.
            lower = ObneTec.Utilities.Terminator.TerminatorType.DegSign_v180;

            switch (graphType)
            {
                case ObneTec.MTEnum.GraphTypeEnum.Inverted_SmithChart_YX:
                    upper = ObneTec.Utilities.Terminator.TerminatorType.DB_v40;
                    lower = ObneTec.Utilities.Terminator.TerminatorType.DegSign_v180;
                    break;

                case ObneTec.MTEnum.GraphTypeEnum.SmithChart_YX:
                    upper = ObneTec.Utilities.Terminator.TerminatorType.DB_v80;
                    lower = ObneTec.Utilities.Terminator.TerminatorType.DegSign_v180;
                    break;

                case ObneTec.MTEnum.GraphTypeEnum.SmithChart_Z:
                case ObneTec.MTEnum.GraphTypeEnum.Inverted_SmithChart_Z:
                    upper = ObneTec.Utilities.Terminator.TerminatorType.DB_v80;
                    lower = ObneTec.Utilities.Terminator.TerminatorType.DB_v80;
                    break;

                case ObneTec.MTEnum.GraphTypeEnum.SmithChart_ADM:
                case ObneTec.MTEnum.GraphTypeEnum.Inverted_SmithChart_ADM:
                    upper = ObneTec.Utilities.Terminator.TerminatorType.DB_v80;
                    lower = ObneTec.Utilities.Terminator.TerminatorType.DegSign_v180;
                    break;

                case ObneTec.MTEnum.GraphTypeEnum.SmithChart_Y:
                case ObneTec.MTEnum.GraphTypeEnum.Inverted_SmithChart_Y:
                    upper = ObneTec.Utilities.Terminator.TerminatorType.DB_v80;
                    lower = ObneTec.Utilities.Terminator.TerminatorType.DB_v80;
                    break;

                case ObneTec.MTEnum.GraphTypeEnum.SmithChart_AMP:
                case ObneTec.MTEnum.GraphTypeEnum.Inverted_SmithChart_AMP:
                    upper = ObneTec.Utilities.Terminator.TerminatorType.DB_v40;
                    lower = ObneTec.Utilities.Terminator.TerminatorType.DegSign_v180;
                    break;

                case ObneTec.MTEnum.GraphTypeEnum.Inverted_SmithChart_ZX:
                    upper = ObneTec.Utilities.Terminator.TerminatorType.Linear_v21;
                    lower = ObneTec.Utilities.Terminator.TerminatorType.Linear_v21;
                    break;

                // SmithChart_ZX is the only case in this method that yields Ohm, while its
                // inverted form yields Linear_v21 for both axes.
                case ObneTec.MTEnum.GraphTypeEnum.SmithChart_ZX:
                    upper = ObneTec.Utilities.Terminator.TerminatorType.Ohm;
                    lower = ObneTec.Utilities.Terminator.TerminatorType.Ohm;
                    break;

                default: break;
            }
        }

        public static void GetYAxisUnitPerGraphType(ObneTec.MTEnum.GraphTypeEnum graphType, ref ObneTec.Utilities.Terminator.TerminatorType upper, ref ObneTec.Utilities.Terminator.TerminatorType lower)
        {
            //Default types
            upper = ObneTec.Utilities.Terminator.TerminatorType.DB_v40;
            // Combined table for all graph kinds. For each type that
            // GetYAxisUnitPerDoubleRectGraphType or GetYAxisUnitPerCircularGraphType lists, it
            // yields the same upper and lower pair, so edits there need matching edits here.
            // Unlisted types keep DB_v40 above DegSign_v180.
            lower = ObneTec.Utilities.Terminator.TerminatorType.DegSign_v180;

            switch (graphType)
            {
                case ObneTec.MTEnum.GraphTypeEnum.Polar:
                case ObneTec.MTEnum.GraphTypeEnum.Inverted_Polar:
                    upper = ObneTec.Utilities.Terminator.TerminatorType.Gamma;
                    break;

                // Impedance and Log_Mag set both axes. The other single-trace cases set only one
                // axis and leave the other at its default.
                case ObneTec.MTEnum.GraphTypeEnum.Impedance:
                    lower = ObneTec.Utilities.Terminator.TerminatorType.Impedance;
                    upper = ObneTec.Utilities.Terminator.TerminatorType.Impedance;
                    break;

                case ObneTec.MTEnum.GraphTypeEnum.Log_Mag_and_Imag:
                case ObneTec.MTEnum.GraphTypeEnum.Linear_Mag_and_Imag:
                case ObneTec.MTEnum.GraphTypeEnum.Linear_Mag:
                    upper = ObneTec.Utilities.Terminator.TerminatorType.DB_v80;
                    break;

                case ObneTec.MTEnum.GraphTypeEnum.Log_Mag:
                    upper = ObneTec.Utilities.Terminator.TerminatorType.DB_v80;
                    lower = ObneTec.Utilities.Terminator.TerminatorType.DB_v80;
                    break;

                case ObneTec.MTEnum.GraphTypeEnum.Log_Mag_and_Phase:
                    upper = ObneTec.Utilities.Terminator.TerminatorType.DB_v80;
                    lower = ObneTec.Utilities.Terminator.TerminatorType.DegSign_v180;
                    break;

                case ObneTec.MTEnum.GraphTypeEnum.Linear_Mag_and_Phase:
                case ObneTec.MTEnum.GraphTypeEnum.SmithChart_Z:
                case ObneTec.MTEnum.GraphTypeEnum.Inverted_SmithChart_Z:
                    upper = ObneTec.Utilities.Terminator.TerminatorType.DB_v80;
                    lower = ObneTec.Utilities.Terminator.TerminatorType.DB_v80;
                    break;

                case ObneTec.MTEnum.GraphTypeEnum.Log_Mag_and_Real:
                    upper = ObneTec.Utilities.Terminator.TerminatorType.DB_v40;
                    lower = ObneTec.Utilities.Terminator.TerminatorType.DegSign_v180;
                    break;

                case ObneTec.MTEnum.GraphTypeEnum.Return_Loss:
                case ObneTec.MTEnum.GraphTypeEnum.VSWR:
                    upper = ObneTec.Utilities.Terminator.TerminatorType.DB_v40;
                    break;

                case ObneTec.MTEnum.GraphTypeEnum.Inverted_SmithChart_YX:
                    upper = ObneTec.Utilities.Terminator.TerminatorType.DB_v40;
                    lower = ObneTec.Utilities.Terminator.TerminatorType.DegSign_v180;
                    break;

                case ObneTec.MTEnum.GraphTypeEnum.Phase:
                case ObneTec.MTEnum.GraphTypeEnum.Unwrapped_Phase:
                    upper = ObneTec.Utilities.Terminator.TerminatorType.DegSign_v180;
                    break;

                case ObneTec.MTEnum.GraphTypeEnum.SmithChart_YX:
                    upper = ObneTec.Utilities.Terminator.TerminatorType.DB_v80;
                    lower = ObneTec.Utilities.Terminator.TerminatorType.DegSign_v180;
                    break;

                case ObneTec.MTEnum.GraphTypeEnum.SmithChart_ADM:
                case ObneTec.MTEnum.GraphTypeEnum.Inverted_SmithChart_ADM:
                    upper = ObneTec.Utilities.Terminator.TerminatorType.DB_v80;
                    lower = ObneTec.Utilities.Terminator.TerminatorType.DegSign_v180;
                    break;

                case ObneTec.MTEnum.GraphTypeEnum.SmithChart_Y:
                case ObneTec.MTEnum.GraphTypeEnum.Inverted_SmithChart_Y:
                    upper = ObneTec.Utilities.Terminator.TerminatorType.DB_v80;
                    lower = ObneTec.Utilities.Terminator.TerminatorType.DB_v80;
                    break;

                case ObneTec.MTEnum.GraphTypeEnum.SmithChart_AMP:
                case ObneTec.MTEnum.GraphTypeEnum.Inverted_SmithChart_AMP:
                    upper = ObneTec.Utilities.Terminator.TerminatorType.DB_v40;
                    lower = ObneTec.Utilities.Terminator.TerminatorType.DegSign_v180;
                    break;

                case ObneTec.MTEnum.GraphTypeEnum.Inverted_SmithChart_ZX:
                    upper = ObneTec.Utilities.Terminator.TerminatorType.Linear_v21;
                    lower = ObneTec.Utilities.Terminator.TerminatorType.Linear_v21;
                    break;

                case ObneTec.MTEnum.GraphTypeEnum.SmithChart_ZX:
                    upper = ObneTec.Utilities.Terminator.TerminatorType.Ohm;
                    lower = ObneTec.Utilities.Terminator.TerminatorType.Ohm;
                    break;

                case ObneTec.MTEnum.GraphTypeEnum.Group_Delay:
                case ObneTec.MTEnum.GraphTypeEnum.Imaginary:
                    upper = ObneTec.Utilities.Terminator.TerminatorType.Linear_v21;
                    break;

                // Real sets only the lower axis, so it returns DB_v40 above Linear_v21, whereas
                // GetYAxisUnitPerRectGraphType returns Linear_v21 for the same type.
                case ObneTec.MTEnum.GraphTypeEnum.Real:
                    lower = ObneTec.Utilities.Terminator.TerminatorType.Linear_v21;
                    break;

                case ObneTec.MTEnum.GraphTypeEnum.Linear_Mag_and_Real:
                    upper = ObneTec.Utilities.Terminator.TerminatorType.Linear_v21;
                    lower = ObneTec.Utilities.Terminator.TerminatorType.Linear_v21;
                    break;

                default: break;
            }
        }

        /// <summary>
        /// Labels M1 to M9 carry a trailing space so they are three characters long, like M10 to
        /// M12. REF becomes R followed by four spaces, and any other value returns an empty string.
        /// </summary>
        public static string GetMarkerNumString(ObneTec.MTEnum.MarkerEnum num)
        {
            string ret = "";

            switch (num)
            {
                case ObneTec.MTEnum.MarkerEnum.MARKER1: ret = "M1 "; break;
                case ObneTec.MTEnum.MarkerEnum.MARKER2: ret = "M2 "; break;
                case ObneTec.MTEnum.MarkerEnum.MARKER3: ret = "M3 "; break;
                case ObneTec.MTEnum.MarkerEnum.MARKER4: ret = "M4 "; break;
                case ObneTec.MTEnum.MarkerEnum.MARKER5: ret = "M5 "; break;
                case ObneTec.MTEnum.MarkerEnum.MARKER6: ret = "M6 "; break;
                case ObneTec.MTEnum.MarkerEnum.MARKER7: ret = "M7 "; break;
                case ObneTec.MTEnum.MarkerEnum.MARKER8: ret = "M8 "; break;
                case ObneTec.MTEnum.MarkerEnum.MARKER9: ret = "M9 "; break;
                case ObneTec.MTEnum.MarkerEnum.MARKER10: ret = "M10"; break;
                case ObneTec.MTEnum.MarkerEnum.MARKER11: ret = "M11"; break;
                case ObneTec.MTEnum.MarkerEnum.MARKER12: ret = "M12"; break;
                case ObneTec.MTEnum.MarkerEnum.REF: ret = "R    "; break;
                default: break;
            }
            return ret;
        }

        /// <summary>
        /// Returns true when the value is not a whole number, by testing whether rounding up
        /// changes it. For example, 2.5 has a ceiling of 3 and a difference of 0.5, so true; 4.0
        /// gives 0, so false; -1.5 rounds up to -1 with a difference of 0.5, so true. NaN and both
        /// infinities also return true, because the difference is NaN and NaN is never equal to 0.
        /// </summary>
        public static bool IsFractionalValue(float index)
        {
            double ceil = Math.Ceiling(index);
            double diff = ceil - index;
            if (diff != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns upperTmType unchanged unless four conditions all hold: a Linear_Mag or
        /// Linear_Mag_and_Phase graph, a Transmission response, driving port Port1_1stParam and the
        /// TwoPortCalState state. Then it returns Volts. r is read only inside the graph-type
        /// check, so other graph types never touch it.
        /// </summary>
        public static ObneTec.Utilities.Terminator.TerminatorType CheckIfVoltsTerminatorNeeded(
                                                                           ObneTec.Utilities.Terminator.TerminatorType upperTmType,
                                                                           ObneTec.MTEnum.GraphTypeEnum graphType,
                                                                           ObneTec.IResponse r, 
                                                                           ObneTec.MTEnum.SystemStateEnum state )
        {
            if (graphType == ObneTec.MTEnum.GraphTypeEnum.Linear_Mag ||
                graphType == ObneTec.MTEnum.GraphTypeEnum.Linear_Mag_and_Phase)
            {
                if (r.ParamName == ObneTec.MTEnum.ResponseEnum.Transmission &&
                    r.DrivingPort == ObneTec.MTEnum.PortNumberEnum.Port1_1stParam &&
                    state == ObneTec.MTEnum.SystemStateEnum.TwoPortCalState)
                {
                    upperTmType = ObneTec.Utilities.Terminator.TerminatorType.Volts;
                }

            }
            return upperTmType;
        }

        /// <summary>
        /// Replaces the contents of to with new MultipleSrcBand objects built from each entry of
        /// from, in order, passing parent to every copy. to is cleared first, so passing the same
        /// list for both leaves it empty. Each entry must be a MultipleSrcBand; any other
        /// IMultipleSrcBand implementation throws InvalidCastException at the cast.
        /// </summary>
        public static void CloneMultipleSrcBands(List<ObneTec.IMultipleSrcBand> from, List<ObneTec.IMultipleSrcBand> to, MultipleSourceControl parent)
        {
            to.Clear();
            ObneTec.IMultipleSrcBand newCopy;
            for (int i = 0; i < from.Count; i++)
            {
                newCopy = new MultipleSrcBand((MultipleSrcBand)from[i], parent);
                to.Add(newCopy);
            }

        }

        /// <summary>
        /// Rebuilds to as copies of each segment in from, using IndexBasedSweepSegment when type is
        /// Index and FrequencyBaseSweepSegment otherwise, and links the copies into a chain.
        /// totalPoints is reset to 0, then summed from NumPoints for index sweeps or FreqNumPoints
        /// otherwise; segments of 11 and 21 points give 32. from and to must be different lists
        /// because to is cleared first.
        /// </summary>
        public static void CloneSegmentList(List<ObneTec.Sweep.IFrequencySweepSegment> from, List<ObneTec.Sweep.IFrequencySweepSegment> to, ObneTec.MTEnum.SegSweepType type, ref int totalPoints, VallaLio.Impl.Sweep.SegmentedSweepBase parent, ObneTec.MTEnum.RENROTIXModel renroTixModel, IIApplicationAccessPoint appAp)
        {
            to.Clear();
            totalPoints = 0;
            ObneTec.Sweep.IFrequencySweepSegment newCopy;
            for (int i = 0; i < from.Count; i++)
            {
                if (type == ObneTec.MTEnum.SegSweepType.Index)
                {
                    // The source segment is cast to FrequencySweepSegment, and the model value is
                    // converted to MTEnum.NIVNAModel by its underlying integer, not by name.
                    newCopy = new VallaLio.Impl.Sweep.IndexBasedSweepSegment((VallaLio.Impl.Sweep.SegmentedSweepBase)parent,
                                                                                   (VallaLio.Impl.Sweep.FrequencySweepSegment)from[i],
                                                                                   2, (MTEnum.NIVNAModel)renroTixModel, appAp);
                    totalPoints = totalPoints + from[i].NumPoints;
                }
                else
                {
                    newCopy = new VallaLio.Impl.Sweep.FrequencyBaseSweepSegment((VallaLio.Impl.Sweep.SegmentedSweepBase)parent, (VallaLio.Impl.Sweep.FrequencySweepSegment)from[i], 2, (MTEnum.NIVNAModel)renroTixModel, appAp);
                    totalPoints = totalPoints + from[i].FreqNumPoints;
                }

                // to[i - 1] is the copy added at the end of the previous pass, so each new copy is
                // linked both ways to its predecessor. This method sets no PrevSegment on the
                // first copy and no NextSegment on the last.
                if (i > 0) // we can assume that prev segment is already in the list.
                {
                    (newCopy as VallaLio.Impl.Sweep.FrequencySweepSegment).PrevSegment = to[i - 1] as VallaLio.Impl.Sweep.FrequencySweepSegment;
                    (to[i - 1] as VallaLio.Impl.Sweep.FrequencySweepSegment).NextSegment = newCopy as VallaLio.Impl.Sweep.FrequencySweepSegment;

                }
                to.Add(newCopy);
            }
        }

        /// <summary>
        /// Midpoint written as min plus half the span; 1 and 3 give 2, and 100e3 and 300e3 give
        /// 200e3.
        /// </summary>
        private static double GetMid(double min, double max)
        {
            return (min + (max - min) / 2);
        }


        /// <summary>
        /// Maps a calibration type to a port count. Reflection2Port, MA_Reflection2Port and
        /// MA_FullReflection2Port give 1. Reflection1Port, OSL, OpenOnly, TFRL, TwoPortCalibration,
        /// FRLPlus, Twelveterm and MA_Twelveterm give 2. Anything unlisted, such as Transmission,
        /// gives 0.
        /// </summary>
        public static int FindNumPortValidInCal(ObneTec.MTEnum.CalType type)
        {
            int ret = 0;
            switch (type)
            {
                case ObneTec.MTEnum.CalType.Reflection1Port: ret = 2; break;
                case ObneTec.MTEnum.CalType.MA_Reflection2Port: 
                case ObneTec.MTEnum.CalType.Reflection2Port:
                case ObneTec.MTEnum.CalType.MA_FullReflection2Port: ret = 1; break;
                case ObneTec.MTEnum.CalType.OSL:
                case ObneTec.MTEnum.CalType.OpenOnly: ret = 2; break;
                case ObneTec.MTEnum.CalType.TFRL:
                case ObneTec.MTEnum.CalType.TwoPortCalibration:
                case ObneTec.MTEnum.CalType.FRLPlus: ret = 2; break;
                case ObneTec.MTEnum.CalType.MA_Twelveterm:
                case ObneTec.MTEnum.CalType.Twelveterm: ret = 2; break;
                default: break;
            }
            return ret;
        }


        /// <summary>
        /// Snaps ifbw to the nearer of the two values around it in the 1, 3, 5, 7, 10 series per
        /// decade, from 1 Hz to 1 MHz. It returns that value and sets enumVal to the matching
        /// IFBWEnum. Inputs below 1, above 1e6 or NaN match no branch, so ifbw is returned
        /// unchanged and enumVal keeps its incoming value.
        /// </summary>
        public static double GetClosestIFBW(double ifbw, ref ObneTec.MTEnum.IFBWEnum enumVal)
        {
            double retVal = ifbw;
            
            double minVal = 1.0;
            double maxVal = 1e6;

            // Adjacent ranges share their endpoints, and the first matching branch wins. For
            // example, 3 falls in this range, is above the midpoint 2 and snaps to 3 Hz, the same
            // answer the next range would give.
            if (ifbw >= 1 && ifbw <= 3)
            {         
                minVal = 1;
                maxVal = 3;
                // The strict greater-than sends a value exactly at the midpoint down: 2 gives 1
                // Hz, while 2.01 gives 3 Hz.
                if (ifbw > GetMid(minVal, maxVal))
                {
                    retVal = maxVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_3Hz;
                }
                else
                {
                    retVal = minVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_1Hz;
                }
            }

            else if (ifbw >= 3 && ifbw <= 5)
            {
                minVal = 3;
                maxVal = 5;
                if (ifbw > GetMid(minVal, maxVal))
                {
                    retVal = maxVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_5Hz;
                }
                else
                {
                    retVal = minVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_3Hz;
                }
            }

            else if (ifbw >= 5 && ifbw <= 7)
            {
                minVal = 5;
                maxVal = 7;
                if (ifbw > GetMid(minVal, maxVal))
                {
                    retVal = maxVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_7Hz;
                }
                else
                {
                    retVal = minVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_5Hz;
                }
            }

            else if (ifbw >= 7 && ifbw <= 10)
            {
                minVal = 7;
                maxVal = 10;
                if (ifbw > GetMid(minVal, maxVal))
                {
                    retVal = maxVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_10Hz;
                }
                else
                {
                    retVal = minVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_7Hz;
                }
            }

            else if (ifbw >= 10 && ifbw <= 30)
            {
                minVal = 10;
                maxVal = 30;
                if (ifbw > GetMid(minVal, maxVal))
                {
                    retVal = maxVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_30Hz;
                }
                else
                {
                    retVal = minVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_10Hz;
                }
            }

            else if (ifbw >= 30 && ifbw <= 50)
            {
                minVal = 30;
                maxVal = 50;
                if (ifbw > GetMid(minVal, maxVal))
                {
                    retVal = maxVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_50Hz;
                }
                else
                {
                    retVal = minVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_30Hz;
                }
            }

            else if (ifbw >= 50 && ifbw <= 70)
            {
                minVal = 50;
                maxVal = 70;
                if (ifbw > GetMid(minVal, maxVal))
                {
                    retVal = maxVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_70Hz;
                }
                else
                {
                    retVal = minVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_50Hz;
                }
            }

            else if (ifbw >= 70 && ifbw <= 100)
            {
                minVal = 70;
                maxVal = 100;
                if (ifbw > GetMid(minVal, maxVal))
                {
                    retVal = maxVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_100Hz;
                }
                else
                {
                    retVal = minVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_70Hz;
                }
            }

            else if (ifbw >= 100 && ifbw <= 300)
            {
                minVal = 100;
                maxVal = 300;
                // Example: 250 is above the midpoint 200 and snaps to 300 Hz, 150 goes to 100 Hz,
                // and exactly 200 also goes to 100 Hz.
                if (ifbw > GetMid(minVal, maxVal))
                {
                    retVal = maxVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_300Hz;
                }
                else
                {
                    retVal = minVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_100Hz;
                }
            }

            else if (ifbw >= 300 && ifbw <= 500)
            {
                minVal = 300;
                maxVal = 500;
                if (ifbw > GetMid(minVal, maxVal))
                {
                    retVal = maxVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_500Hz;
                }
                else
                {
                    retVal = minVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_300Hz;
                }
            }

            else if (ifbw >= 500 && ifbw <= 700)
            {
                minVal = 500;
                maxVal = 700;
                if (ifbw > GetMid(minVal, maxVal))
                {
                    retVal = maxVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_700Hz;
                }
                else
                {
                    retVal = minVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_500Hz;
                }
            }

            else if (ifbw >= 700 && ifbw <= 1e3)
            {
                minVal = 700;
                maxVal = 1e3;
                if (ifbw > GetMid(minVal, maxVal))
                {
                    retVal = maxVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_1kHz;
                }
                else
                {
                    retVal = minVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_700Hz;
                }
            }

            else if (ifbw >= 1e3 && ifbw <= 3e3)
            {
                minVal = 1e3;
                maxVal = 3e3;
                if (ifbw > GetMid(minVal, maxVal))
                {
                    retVal = maxVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_3kHz;
                }
                else
                {
                    retVal = minVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_1kHz;
                }
            }

            else if (ifbw >= 3e3 && ifbw <= 5e3)
            {
                minVal = 3e3;
                maxVal = 5e3;
                if (ifbw > GetMid(minVal, maxVal))
                {
                    retVal = maxVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_5kHz;
                }
                else
                {
                    retVal = minVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_3kHz;
                }
            }

            else if (ifbw >= 5e3 && ifbw <= 7e3)
            {
                minVal = 5e3;
                maxVal = 7e3;
                if (ifbw > GetMid(minVal, maxVal))
                {
                    retVal = maxVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_7kHz;
                }
                else
                {
                    retVal = minVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_5kHz;
                }
            }

            else if (ifbw >= 7e3 && ifbw <= 10e3)
            {
                minVal = 7e3;
                maxVal = 10e3;
                // The split is the arithmetic midpoint of the pair, not a ratio, so between 7e3
                // and 10e3 only values above 8.5e3 move up to 10 kHz.
                if (ifbw > GetMid(minVal, maxVal))
                {
                    retVal = maxVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_10kHz;
                }
                else
                {
                    retVal = minVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_7kHz;
                }
            }

            else if (ifbw >= 10e3 && ifbw <= 30e3)
            {
                minVal = 10e3;
                maxVal = 30e3;
                if (ifbw > GetMid(minVal, maxVal))
                {
                    retVal = maxVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_30kHz;
                }
                else
                {
                    retVal = minVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_10kHz;
                }
            }

            else if (ifbw >= 30e3 && ifbw <= 50e3)
            {
                minVal = 30e3;
                maxVal = 50e3;
                if (ifbw > GetMid(minVal, maxVal))
                {
                    retVal = maxVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_50kHz;
                }
                else
                {
                    retVal = minVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_30kHz;
                }
            }

            else if (ifbw >= 50e3 && ifbw <= 70e3)
            {
                minVal = 50e3;
                maxVal = 70e3;
                if (ifbw > GetMid(minVal, maxVal))
                {
                    retVal = maxVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_70kHz;
                }
                else
                {
                    retVal = minVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_50kHz;
                }
            }

            else if (ifbw >= 70e3 && ifbw <= 100e3)
            {
                minVal = 70e3;
                maxVal = 100e3;
                if (ifbw > GetMid(minVal, maxVal))
                {
                    retVal = maxVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_100kHz;
                }
                else
                {
                    retVal = minVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_70kHz;
                }
            }

            else if (ifbw >= 100e3 && ifbw <= 300e3)
            {
                minVal = 100e3;
                maxVal = 300e3;
                if (ifbw > GetMid(minVal, maxVal))
                {
                    retVal = maxVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_300kHz;
                }
                else
                {
                    retVal = minVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_100kHz;
                }
            }

            else if (ifbw >= 300e3 && ifbw <= 500e3)
            {
                minVal = 300e3;
                maxVal = 500e3;
                if (ifbw > GetMid(minVal, maxVal))
                {
                    retVal = maxVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_500kHz;
                }
                else
                {
                    retVal = minVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_300kHz;
                }
            }

            else if (ifbw >= 500e3 && ifbw <= 700e3)
            {
                minVal = 500e3;
                maxVal = 700e3;
                if (ifbw > GetMid(minVal, maxVal))
                {
                    retVal = maxVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_700kHz;
                }
                else
                {
                    retVal = minVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_500kHz;
                }
            }

            else if (ifbw >= 700e3 && ifbw <= 1000e3)
            {
                minVal = 700e3;
                maxVal = 1e6;
                // The top range ends at 1e6 in both its test and its maxVal, so 1e6 itself returns
                // 1e6 with IFBW_1000kHz, while exactly 850e3 returns 700e3.
                if (ifbw > GetMid(minVal, maxVal))
                {
                    retVal = maxVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_1000kHz;
                }
                else
                {
                    retVal = minVal;
                    enumVal = ObneTec.MTEnum.IFBWEnum.IFBW_700kHz;
                }
            }

            return retVal;

        }

        /// <summary>
        /// Sorts the first numPoints values ascending, removes repeats, writes -1 after the last
        /// kept value and sets numPoints to the new count. freqList needs at least numPoints + 1
        /// elements, since index numPoints gets the -1 marker; -1 is reserved, so a real -1 would
        /// end the scan early. Any exception, such as an index past the end, is logged to the event
        /// log and swallowed, leaving the list partly processed.
        /// </summary>
        public static void SortAndDedupeFreqList(ref List<double> freqList, ref int numPoints)
        {
            try
            {
                bool done = true;
                // floor and ceiling both start at the last index to sort. Each pass bubble-sorts
                // indexes 0 to ceiling, and floor records where the last swap happened; past that
                // point the list is already in order, so the next pass stops there.
                int floor, ceiling = floor = numPoints - 1;
                double tmp;
                int i;
                // done is true while the last pass swapped something; a pass with no swaps ends
                // the loop.
                while (done)
                {
                    done = false;
                    for (i = 0; i < ceiling; i++)
                    {
                        if (freqList[i] > freqList[i + 1])
                        {
                            tmp = freqList[i];
                            freqList[i] = freqList[i + 1];
                            freqList[i + 1] = tmp;
                            done = true;
                            floor = i;
                        }
                    }
                    ceiling = floor;
                }

                // The marker is written after sorting so that the -1 never takes part in the sort.
                freqList[numPoints] = -1;

                // Trace for 3, 1, 1, 2 with numPoints 4: sorting gives 1, 1, 2, 3, with -1 at
                // index 4. At i = 0 the two 1s match, everything from index 0 shifts left to give
                // 1, 2, 3, -1, -1, and --i repeats index 0. No further pair matches, the loop
                // stops at i = 3 on the marker, and numPoints becomes 3.
                for (i = 0; freqList[i] != -1; i++)
                {
                    if (freqList[i + 1] == freqList[i])
                    {
                        // The shift copies each element one place left, up to and including the
                        // -1, so the marker moves left by one and the tail stays terminated.
                        for (int j = i; freqList[j] != -1; j++)
                        {
                            freqList[j] = freqList[j + 1];
                        }
                        --i;
                    }
                }

                // i is the index of the first -1, which equals the number of distinct values left.
                numPoints = i;
                freqList[numPoints] = -1;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in DedupeFreqList.", e); 
            }
        }

        /// <summary>
        /// Returns false as soon as a value falls below min or above max, and true if every value
        /// before the first -1 is within the inclusive range. The loop stops one short of the end,
        /// so the final element is not examined, and an empty or single-element list returns true.
        /// </summary>
        public static bool CheckInRange(List<double> freqs, double min, double max)
        {
            bool ret = true;
            for (int i = 0; i < freqs.Count - 1; i++)
            {
                if (freqs[i] == -1)
                {
                    break;
                }

                if (freqs[i] < min)
                {
                    ret = false;
                    break;
                }

                if (freqs[i] > max)
                {
                    ret = false;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Computes the magnitude of a complex value in single precision as the square root of real
        /// squared plus imaginary squared; 3 + 4i gives 5. The squares are taken in float, so
        /// components above about 1.8e19 overflow to infinity.
        /// </summary>
        public static float CalculateMag(FloatComplex val)
        {
            float retVal = NMathFunctions.Sqrt(((val.Real) * (val.Real)) + ((val.Imag) * (val.Imag)));
            return retVal;
        }

        /// <summary>
        /// Returns true at the first index within the first itemCount entries where the lists
        /// differ, and false otherwise. itemCount is clamped to L1.Count but not to L2.Count, so L2
        /// must have at least that many entries or the indexer throws. An itemCount of 0 returns
        /// false, and because values are compared with ==, NaN entries count as different.
        /// </summary>
        public static bool IsListItemDifferent(List<double> L1, List<double> L2, int itemCount)
        {
            bool ret = false;
            if (L1.Count < itemCount)
            {
                itemCount = L1.Count;
            }

            for (int i = 0; i < itemCount; ++i)
            {
                if (L1[i] != L2[i])
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Overload where L1Count gives how many entries L1 holds. If L1Count differs from
        /// itemCount, the lists are reported different without comparing any values. Otherwise the
        /// first itemCount entries are compared pairwise, and both lists must hold at least that
        /// many.
        /// </summary>
        public static bool IsListItemDifferent(List<double> L1, List<double> L2, int itemCount, int L1Count)
        {
            bool ret = false;

            if (L1Count != itemCount)
            {
                return true;
            }

            for (int i = 0; i < itemCount; ++i)
            {
                if (L1[i] != L2[i])
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Resizes list in place to size entries and sets every entry to dftVal in all three cases,
        /// so no old value survives. The lock is taken on the list object and excludes only other
        /// code that locks the same object. A negative size reaches RemoveRange with a negative
        /// index, which throws ArgumentOutOfRangeException.
        /// </summary>
        public static void ComputeNewListSize<t>(int size,
                                 List<t> list, t dftVal)
        {
            lock (list)
            {
                int newSize = size;
                List<t> locList = list;
                // Growing: existing entries are overwritten first, then diff new copies are
                // appended; going from Count 3 to size 5 gives five dftVal entries.
                if (newSize > locList.Count)
                {
                    int diff = newSize - locList.Count;

                    for (int i = 0; i < locList.Count; ++i)
                    {
                        locList[i] = dftVal;
                    }

                    for (int i = 0; i < diff; ++i)
                    {
                        locList.Add(dftVal);
                    }
                }
                else if (newSize < locList.Count)
                {
                    // Shrinking: entries from index newSize on are removed, so Count 10 with size
                    // 4 removes 6 entries and resets the remaining 4.
                    int rangeCount = locList.Count - newSize;

                    int index = newSize;
                    locList.RemoveRange(index, rangeCount);
                    for (int i = 0; i < locList.Count; ++i)
                    {
                        locList[i] = dftVal;
                    }


                    // TrimExcess leaves capacity alone when the list fills about 90 percent of it
                    // or more, so Capacity is also set to Count to force the release. This runs
                    // only when more than 3000 slots are spare.
                    if (CallTrimExcess<t>(locList))
                    {
                        locList.TrimExcess();
                        locList.Capacity = locList.Count;
                    }
                }

                else 
                {
                    // Same size: the count is kept and only the values are reset.
                    for (int i = 0; i < locList.Count; ++i)
                    {
                        locList[i] = dftVal;
                    }
                }
            }
        }

        /// <summary>
        /// Applies Multiplier times dut_freq, divided by Divisor, plus Offset, all in double;
        /// Multiplier 2, Divisor 1 and Offset 1e6 turn 1e9 into 2.001e9. A Divisor of 0 gives
        /// infinity or NaN rather than an exception, because the division is floating point.
        /// </summary>
        public static double GetFreqBaseOnUserEq(ObneTec.IMSEqnInfo eqInfo, double dut_freq)
        {
            double ret = 0;
            double a = (double)eqInfo.Multiplier;
            double b = eqInfo.Divisor;
            double c = eqInfo.Offset;

            ret = (a * dut_freq) / b + c;

            return ret;
        }


        /// <summary>
        /// Picks a density as (calPoints - 1) / (currentPoints - 1) rounded, at least 1, and
        /// returns the number of points that density yields, the ceiling of calPoints / density.
        /// The frequency-list overload uses density as its step size. With 201 cal points and 51
        /// current points, density is 200 / 50 = 4 and the result is ceiling(201 / 4) = 51.
        /// </summary>
        public static int GetAppropNumPointWithDensity(int calPoints, int currentPoints)
        {
            int ret = 2;

            double numPoints = System.Convert.ToDouble(calPoints - 1);
            double numCurrPoints = System.Convert.ToDouble(currentPoints - 1);
            int density = 1;

            // A currentPoints of 2 or less uses a divisor of 2, which avoids dividing by zero or
            // by a negative number when currentPoints is 1 or 0.
            if (numCurrPoints <= 1)
            {
                numCurrPoints = 2;
            }

            // Math.Round uses banker's rounding here, so a ratio of 2.5 becomes 2 and 3.5 becomes
            // 4; 6 cal points with 3 current points gives density 2 and a result of 3.
            // Convert.ToInt16 throws OverflowException if the ratio exceeds 32767.
            double returnVal = System.Math.Round(numPoints / numCurrPoints, 0);
            density = System.Convert.ToInt16(returnVal);

            if (density < 1)
            {
                density = 1;
            }

            numPoints = System.Convert.ToDouble(calPoints);
            numCurrPoints = System.Convert.ToDouble(density);

            ret = (int)(System.Math.Ceiling(numPoints / numCurrPoints));


            // density times (ret - 1) is the index of the last point taken. If that index would
            // land beyond calPoints, density is reduced by one and the count is recomputed.
            int temp = density * (ret - 1);
            if (temp > calPoints)
            {
                --density;
                numCurrPoints = System.Convert.ToDouble(density);
                ret = (int)(System.Math.Ceiling(numPoints / numCurrPoints));
            }

            return ret;
        }

        /// <summary>
        /// Same density calculation as the two-argument overload. For a non-CW sweep it then also
        /// caps the result by how many density-sized steps fit between the positions that
        /// ActionHelper.FindClosestPositionalValue gives for startFreq and stopFreq, with a floor
        /// of 2.
        /// </summary>
        public static int GetAppropNumPointWithDensity(int calPoints, int currentPoints, List<double> freq, bool isCw, 
                                                       double startFreq, double stopFreq)
        {
            int ret = 2;

            double numPoints = System.Convert.ToDouble(calPoints - 1);
            double numCurrPoints = System.Convert.ToDouble(currentPoints - 1);
            int density = 1;

            if (numCurrPoints <= 1)
            {
                numCurrPoints = 2;
            }

            double returnVal = System.Math.Round(numPoints / numCurrPoints, 0);
            density = System.Convert.ToInt16(returnVal);

            if (density < 1)
            {
                density = 1;
            }

            numPoints = System.Convert.ToDouble(calPoints);
            numCurrPoints = System.Convert.ToDouble(density);

            ret = (int)(System.Math.Ceiling(numPoints / numCurrPoints));


            int temp = density * (ret - 1);
            if (temp > calPoints)
            {
                --density;
                numCurrPoints = System.Convert.ToDouble(density);
                ret = (int)(System.Math.Ceiling(numPoints / numCurrPoints));
            }

            if (!isCw)
            {
                int startPos = VallaLio.Impl.ActionClass.ActionHelper.FindClosestPositionalValue(startFreq, freq, 0);
                int stopPos = VallaLio.Impl.ActionClass.ActionHelper.FindClosestPositionalValue(stopFreq, freq, 0);
                int count = 0;

                // Counts positions startPos, startPos + density and so on while they do not pass
                // stopPos. With startPos 10, stopPos 30 and density 4 that is 10, 14, 18, 22, 26
                // and 30, so count is 6. If stopPos is below startPos, the loop never runs and
                // count is raised to 2.
                for (int i = startPos; i <= stopPos; )
                {
                    i += density;
                    count++;
                }

                if (count < 2)
                {
                    count = 2;
                }

                // The span count can only lower the result; a wider span does not raise it above
                // the density-based value.
                if (count < ret)
                {
                    ret = count;
                }
            }

            return ret;
        }


        /// <summary>
        /// Same calculation; if the count exceeds maxPointAllow, density is raised by one and the
        /// count is recomputed once. With 201 cal points and 101 current points, density 2 gives
        /// 101; with a cap of 80, density becomes 3 and the result is 67. Only one step is taken,
        /// so with a much lower cap the result can still exceed it.
        /// </summary>
        public static int GetAppropNumPointWithDensity(int calPoints, int currentPoints, int maxPointAllow)
        {
            int ret = 2;

            double numPoints = System.Convert.ToDouble(calPoints - 1);
            double numCurrPoints = System.Convert.ToDouble(currentPoints - 1);
            int density = 1;

            if (numCurrPoints <= 1)
            {
                numCurrPoints = 2;
            }

            double returnVal = System.Math.Round(numPoints / numCurrPoints, 0);
            density = System.Convert.ToInt16(returnVal);

            if (density < 1)
            {
                density = 1;
            }

            numPoints = System.Convert.ToDouble(calPoints);
            numCurrPoints = System.Convert.ToDouble(density);

            ret = (int)(System.Math.Ceiling(numPoints / numCurrPoints));


            int temp = density * (ret - 1);
            if (temp > calPoints)
            {
                --density;
                numCurrPoints = System.Convert.ToDouble(density);
                ret = (int)(System.Math.Ceiling(numPoints / numCurrPoints));
            }

            if (ret > maxPointAllow)
            {
                ++density;
                numCurrPoints = System.Convert.ToDouble(density);
                ret = (int)(System.Math.Ceiling(numPoints / numCurrPoints));
            }

            return ret;
        }


        /// <summary>
        /// Same calculation as the two-argument GetAppropNumPointWithDensity, but it also hands the
        /// chosen density back through the ref parameter; any incoming density is overwritten.
        /// </summary>
        public static int GetAppropDensity(int calPoints, int currentPoints, ref int density)
        {
            int ret = 2;

            double numPoints = System.Convert.ToDouble(calPoints - 1);
            double numCurrPoints = System.Convert.ToDouble(currentPoints - 1);
            density = 1;

            if (numCurrPoints <= 1)
            {
                numCurrPoints = 2;
            }

            double returnVal = System.Math.Round(numPoints / numCurrPoints, 0);
            density = System.Convert.ToInt16(returnVal);

            if (density < 1)
            {
                density = 1;
            }

            numPoints = System.Convert.ToDouble(calPoints);
            numCurrPoints = System.Convert.ToDouble(density);

            ret = (int)(System.Math.Ceiling(numPoints / numCurrPoints));


            int temp = density * (ret - 1);
            if (temp > calPoints)
            {
                density = density - 1;
                numCurrPoints = System.Convert.ToDouble(density);
                ret = (int)(System.Math.Ceiling(numPoints / numCurrPoints));
            }
            return ret;
        }


        /// <summary>
        /// Gives Negative when d1 &lt; d2 and Positive when d1 &gt; d2; 1.0 and 2.0 give Negative.
        /// Equal values give DontCare, and so does NaN in either argument, since every comparison
        /// with NaN is false.
        /// </summary>
        public static ObneTec.MTEnum.SlopeEnum GetSlope(float d1, float d2)
        {
            ObneTec.MTEnum.SlopeEnum ret = ObneTec.MTEnum.SlopeEnum.DontCare;
            if (d1 < d2)
            {
                ret = ObneTec.MTEnum.SlopeEnum.Negative;
            }
            else if (d1 > d2)
            {
                ret = ObneTec.MTEnum.SlopeEnum.Positive;
            }
            else if (d1 == d2)
            {
                ret = ObneTec.MTEnum.SlopeEnum.DontCare;
            }
            return ret;
        }


        /// <summary>
        /// Maps a target search type to a direction: Positive to LeftToRight, Negative to
        /// RightToLeft and Both to Both; unlisted values also give Both.
        /// </summary>
        public static ObneTec.MTEnum.MarkerSearchDirection GetAppropriateTargetDirection(ObneTec.MTEnum.MarkerTargetSearchType type)
        {
            ObneTec.MTEnum.MarkerSearchDirection ret = ObneTec.MTEnum.MarkerSearchDirection.Both;
            switch (type)
            {
                case ObneTec.MTEnum.MarkerTargetSearchType.Positive: ret = ObneTec.MTEnum.MarkerSearchDirection.LeftToRight; break;
                case ObneTec.MTEnum.MarkerTargetSearchType.Negative: ret = ObneTec.MTEnum.MarkerSearchDirection.RightToLeft; break;
                case ObneTec.MTEnum.MarkerTargetSearchType.Both: ret = ObneTec.MTEnum.MarkerSearchDirection.Both; break;
                default: break;
            }
            return ret;
        }

        /// <summary>
        /// Maximum searches LeftToRight, Minimum searches RightToLeft, and Both or unlisted values
        /// give Both.
        /// </summary>
        public static ObneTec.MTEnum.MarkerSearchDirection GetAppropriatePeakDirection(ObneTec.MTEnum.MarkerPeakSearchType type)
        {
            ObneTec.MTEnum.MarkerSearchDirection ret = ObneTec.MTEnum.MarkerSearchDirection.Both;
            switch (type)
            {
                case ObneTec.MTEnum.MarkerPeakSearchType.Maximum: ret = ObneTec.MTEnum.MarkerSearchDirection.LeftToRight; break;
                case ObneTec.MTEnum.MarkerPeakSearchType.Minimum: ret = ObneTec.MTEnum.MarkerSearchDirection.RightToLeft; break;
                case ObneTec.MTEnum.MarkerPeakSearchType.Both: ret = ObneTec.MTEnum.MarkerSearchDirection.Both; break;
                default: break;
            }
            return ret;
        }

        /// <summary>
        /// Widening float to double is exact, so the value is kept: 0.1f becomes 0.100000001490116,
        /// the float's true value, not 0.1.
        /// </summary>
        public static double FloatToDouble(float value)
        {
            double val = System.Convert.ToDouble(value);
            return val;
        }

        /// <summary>
        /// Ports 1 to 4 give their digit, SingleEndedPort_Anypair gives a single space, and
        /// unlisted values fall back to 1.
        /// </summary>
        public static string GetMixModeSingletonPortStr(ObneTec.MTEnum.MixedModeSingleEndedPortEnum p)
        {
            string ret = "1";
            switch (p)
            {
                case ObneTec.MTEnum.MixedModeSingleEndedPortEnum.SingleEndedPort_Anypair: ret = " "; break;
                case ObneTec.MTEnum.MixedModeSingleEndedPortEnum.SingleEndedPort_Port1: ret = "1"; break;
                case ObneTec.MTEnum.MixedModeSingleEndedPortEnum.SingleEndedPort_Port2: ret = "2"; break;
                case ObneTec.MTEnum.MixedModeSingleEndedPortEnum.SingleEndedPort_Port3: ret = "3"; break;
                case ObneTec.MTEnum.MixedModeSingleEndedPortEnum.SingleEndedPort_Port4: ret = "4"; break;
                default: break;
            }
            return ret;
        }

        /// <summary>
        /// Returns the pair as (from:to) text. DifferentialPort1 and the default both give (1:2),
        /// and DifferentialPort4 gives (NA).
        /// </summary>
        public static string GetMixModePortPairStr(ObneTec.MTEnum.MixedModePortPairEnum p)
        {
            string ret = "(1:2)";
            switch (p)
            {
                case ObneTec.MTEnum.MixedModePortPairEnum.Cross_Port4_1: ret = "(4:1)"; break;
                case ObneTec.MTEnum.MixedModePortPairEnum.Cross_Port4_3: ret = "(4:3)"; break;
                case ObneTec.MTEnum.MixedModePortPairEnum.Cross_Port4_2: ret = "(4:2)"; break;
                case ObneTec.MTEnum.MixedModePortPairEnum.DifferentialPort4: ret = "(NA)"; break;
                case ObneTec.MTEnum.MixedModePortPairEnum.Cross_Port1_4: ret = "(1:4)"; break;
                case ObneTec.MTEnum.MixedModePortPairEnum.Cross_Port1_3: ret = "(1:3)"; break;
                case ObneTec.MTEnum.MixedModePortPairEnum.Cross_Port1_2: ret = "(1:2)"; break;
                case ObneTec.MTEnum.MixedModePortPairEnum.Cross_Port3_4: ret = "(3:4)"; break;
                case ObneTec.MTEnum.MixedModePortPairEnum.DifferentialPort1: ret = "(1:2)"; break;
                case ObneTec.MTEnum.MixedModePortPairEnum.Cross_Port3_2: ret = "(3:2)"; break;
                case ObneTec.MTEnum.MixedModePortPairEnum.Cross_Port2_4: ret = "(2:4)"; break;
                case ObneTec.MTEnum.MixedModePortPairEnum.Cross_Port2_1: ret = "(2:1)"; break;
                case ObneTec.MTEnum.MixedModePortPairEnum.Cross_Port2_3: ret = "(2:3)"; break;
                default: break;
            }
            return ret;
        }

#endregion

#region Helper Function pertaining to Calibration & Option Files
        /// <summary>
        /// Maps an unordered pair of ports 1 to 4 to a TransmissionPort, so Port3 with Port1 and
        /// Port1 with Port3 both give thirteen. Equal ports, Port5 values and other unlisted
        /// combinations fall back to twelve. GetPortEnumPairFromTransmissionPort does the reverse
        /// and returns the lower-numbered port first.
        /// </summary>
        public static ObneTec.MTEnum.TransmissionPort ConvertTwoPortToTransmissionPort(ObneTec.MTEnum.PortNumberEnum pX,
                                                                                                    ObneTec.MTEnum.PortNumberEnum pY)
        {
            ObneTec.MTEnum.TransmissionPort ret = ObneTec.MTEnum.TransmissionPort.twelve;
            switch (pX)
            {
                case ObneTec.MTEnum.PortNumberEnum.Port1_1stParam:
                    switch (pY)
                    {
                        case ObneTec.MTEnum.PortNumberEnum.Port2_2ndParam: ret = ObneTec.MTEnum.TransmissionPort.twelve; break;
                        case ObneTec.MTEnum.PortNumberEnum.Port3: ret = ObneTec.MTEnum.TransmissionPort.thirteen; break;
                        case ObneTec.MTEnum.PortNumberEnum.Port4: ret = ObneTec.MTEnum.TransmissionPort.fourteen; break;
                        default: break;
                    }
                    break;

                case ObneTec.MTEnum.PortNumberEnum.Port2_2ndParam:

                    switch (pY)
                    {
                        case ObneTec.MTEnum.PortNumberEnum.Port1_1stParam: ret = ObneTec.MTEnum.TransmissionPort.twelve; break;
                        case ObneTec.MTEnum.PortNumberEnum.Port3: ret = ObneTec.MTEnum.TransmissionPort.twentythree; break;
                        case ObneTec.MTEnum.PortNumberEnum.Port4: ret = ObneTec.MTEnum.TransmissionPort.twentyfour; break;
                        default: break;
                    }



                    break;

                case ObneTec.MTEnum.PortNumberEnum.Port3:

                    switch (pY)
                    {
                        case ObneTec.MTEnum.PortNumberEnum.Port1_1stParam: ret = ObneTec.MTEnum.TransmissionPort.thirteen; break;
                        case ObneTec.MTEnum.PortNumberEnum.Port2_2ndParam: ret = ObneTec.MTEnum.TransmissionPort.twentythree; break;
                        case ObneTec.MTEnum.PortNumberEnum.Port4: ret = ObneTec.MTEnum.TransmissionPort.thirtyfour; break;
                        default: break;
                    }

                    break;
                case ObneTec.MTEnum.PortNumberEnum.Port4:

                    switch (pY)
                    {
                        case ObneTec.MTEnum.PortNumberEnum.Port1_1stParam:
                            ret = ObneTec.MTEnum.TransmissionPort.fourteen; break;
                        case ObneTec.MTEnum.PortNumberEnum.Port2_2ndParam: ret = ObneTec.MTEnum.TransmissionPort.twentyfour; break;
                        case ObneTec.MTEnum.PortNumberEnum.Port3: ret = ObneTec.MTEnum.TransmissionPort.thirtyfour; break;
                        default: break;
                    }

                    break;
                default: break;
            }

            return ret;
        }


        /// <summary>
        /// Maps each two-port CalPort to its TransmissionPort; single ports and three- or four-port
        /// selections such as port123 fall back to twelve.
        /// </summary>
        public static ObneTec.MTEnum.TransmissionPort ConvertsCalPortToTransmissionPort(ObneTec.MTEnum.CalPort p)
        {
            ObneTec.MTEnum.TransmissionPort ret = ObneTec.MTEnum.TransmissionPort.twelve;

            switch(p)
            {
                case ObneTec.MTEnum.CalPort.port12: ret = ObneTec.MTEnum.TransmissionPort.twelve; break;
                case ObneTec.MTEnum.CalPort.port13: ret = ObneTec.MTEnum.TransmissionPort.thirteen; break;
                case ObneTec.MTEnum.CalPort.port14: ret = ObneTec.MTEnum.TransmissionPort.fourteen; break;
                case ObneTec.MTEnum.CalPort.port23: ret = ObneTec.MTEnum.TransmissionPort.twentythree; break;
                case ObneTec.MTEnum.CalPort.port24: ret = ObneTec.MTEnum.TransmissionPort.twentyfour; break;
                case ObneTec.MTEnum.CalPort.port34: ret = ObneTec.MTEnum.TransmissionPort.thirtyfour; break;
                default: break;
            }

            return ret;
        }

        /// <summary>
        /// Reverse of ConvertsCalPortToTransmissionPort for the six pairs; any other value gives
        /// port12.
        /// </summary>
        public static ObneTec.MTEnum.CalPort ConvertTransmissionPortToCalPort(ObneTec.MTEnum.TransmissionPort p)
        {
            ObneTec.MTEnum.CalPort ret = ObneTec.MTEnum.CalPort.port12;

            switch (p)
            {
                case ObneTec.MTEnum.TransmissionPort.twelve:       ret = ObneTec.MTEnum.CalPort.port12; break;
                case ObneTec.MTEnum.TransmissionPort.thirteen:     ret = ObneTec.MTEnum.CalPort.port13; break;
                case ObneTec.MTEnum.TransmissionPort.fourteen:     ret = ObneTec.MTEnum.CalPort.port14; break;
                case ObneTec.MTEnum.TransmissionPort.twentythree:  ret = ObneTec.MTEnum.CalPort.port23; break;
                case ObneTec.MTEnum.TransmissionPort.twentyfour:   ret = ObneTec.MTEnum.CalPort.port24; break;
                case ObneTec.MTEnum.TransmissionPort.thirtyfour:   ret = ObneTec.MTEnum.CalPort.port34; break;
                default: break;
            }
            return ret;
        }

        /// <summary>
        /// Maps hybrid resultant ports to CalPort one-to-one by name, covering the two-, three- and
        /// four-port sets; unlisted values give port12.
        /// </summary>
        public static ObneTec.MTEnum.CalPort ConvertHybridCalResultantPortToCalPort(ObneTec.MTEnum.HybridCalResultantCalPorts p)
        {
            ObneTec.MTEnum.CalPort ret = ObneTec.MTEnum.CalPort.port12;
            switch (p)
            {
                case ObneTec.MTEnum.HybridCalResultantCalPorts.port12: ret = ObneTec.MTEnum.CalPort.port12; break;
                case ObneTec.MTEnum.HybridCalResultantCalPorts.port123: ret = ObneTec.MTEnum.CalPort.port123; break;
                case ObneTec.MTEnum.HybridCalResultantCalPorts.port124: ret = ObneTec.MTEnum.CalPort.port124; break;
                case ObneTec.MTEnum.HybridCalResultantCalPorts.port13: ret = ObneTec.MTEnum.CalPort.port13; break;
                case ObneTec.MTEnum.HybridCalResultantCalPorts.port1234: ret = ObneTec.MTEnum.CalPort.port1234; break;
                case ObneTec.MTEnum.HybridCalResultantCalPorts.port134: ret = ObneTec.MTEnum.CalPort.port134; break;
                case ObneTec.MTEnum.HybridCalResultantCalPorts.port14: ret = ObneTec.MTEnum.CalPort.port14; break;
                case ObneTec.MTEnum.HybridCalResultantCalPorts.port23: ret = ObneTec.MTEnum.CalPort.port23; break;
                case ObneTec.MTEnum.HybridCalResultantCalPorts.port24: ret = ObneTec.MTEnum.CalPort.port24; break;
                case ObneTec.MTEnum.HybridCalResultantCalPorts.port234: ret = ObneTec.MTEnum.CalPort.port234; break;
                case ObneTec.MTEnum.HybridCalResultantCalPorts.port34: ret = ObneTec.MTEnum.CalPort.port34; break;
                default: break;
            }
            return ret;
        }

        /// <summary>
        /// Writes the two ports of a TransmissionPort into pX and pY, lower-numbered port first; an
        /// unlisted value leaves both refs as they came in.
        /// </summary>
        public static void GetPortEnumPairFromTransmissionPort(ref ObneTec.MTEnum.PortNumberEnum pX, ref ObneTec.MTEnum.PortNumberEnum pY, ObneTec.MTEnum.TransmissionPort p)
        {
            switch (p)
            {
                case ObneTec.MTEnum.TransmissionPort.twelve:
                    pX = ObneTec.MTEnum.PortNumberEnum.Port1_1stParam;
                    pY = ObneTec.MTEnum.PortNumberEnum.Port2_2ndParam;
                    break;

                case ObneTec.MTEnum.TransmissionPort.thirteen:
                    pX = ObneTec.MTEnum.PortNumberEnum.Port1_1stParam;
                    pY = ObneTec.MTEnum.PortNumberEnum.Port3;
                    break;

                case ObneTec.MTEnum.TransmissionPort.fourteen:
                    pX = ObneTec.MTEnum.PortNumberEnum.Port1_1stParam;
                    pY = ObneTec.MTEnum.PortNumberEnum.Port4;
                    break;

                case ObneTec.MTEnum.TransmissionPort.twentythree:
                    pX = ObneTec.MTEnum.PortNumberEnum.Port2_2ndParam;
                    pY = ObneTec.MTEnum.PortNumberEnum.Port3;
                    break;

                case ObneTec.MTEnum.TransmissionPort.twentyfour:
                    pX = ObneTec.MTEnum.PortNumberEnum.Port2_2ndParam;
                    pY = ObneTec.MTEnum.PortNumberEnum.Port4;
                    break;

                case ObneTec.MTEnum.TransmissionPort.thirtyfour:
                    pX = ObneTec.MTEnum.PortNumberEnum.Port3;
                    pY = ObneTec.MTEnum.PortNumberEnum.Port4;
                    break;

                default: break;
            }
        }

        /// <summary>
        /// Same as the transmission-port version for the six two-port CalPort values; single-port
        /// and multi-port selections leave pX and pY unchanged.
        /// </summary>
        public static void GetPortEnumPairFromCalPort(ref ObneTec.MTEnum.PortNumberEnum pX, ref ObneTec.MTEnum.PortNumberEnum pY, ObneTec.MTEnum.CalPort p)
        {
            switch (p)
            {
                case ObneTec.MTEnum.CalPort.port12:
                    pX = ObneTec.MTEnum.PortNumberEnum.Port1_1stParam;
                    pY = ObneTec.MTEnum.PortNumberEnum.Port2_2ndParam;
                    break;

                case ObneTec.MTEnum.CalPort.port13:
                    pX = ObneTec.MTEnum.PortNumberEnum.Port1_1stParam;
                    pY = ObneTec.MTEnum.PortNumberEnum.Port3;
                    break;

                case ObneTec.MTEnum.CalPort.port14:
                    pX = ObneTec.MTEnum.PortNumberEnum.Port1_1stParam;
                    pY = ObneTec.MTEnum.PortNumberEnum.Port4;
                    break;

                case ObneTec.MTEnum.CalPort.port23:
                    pX = ObneTec.MTEnum.PortNumberEnum.Port2_2ndParam;
                    pY = ObneTec.MTEnum.PortNumberEnum.Port3;
                    break;

                case ObneTec.MTEnum.CalPort.port24:
                    pX = ObneTec.MTEnum.PortNumberEnum.Port2_2ndParam;
                    pY = ObneTec.MTEnum.PortNumberEnum.Port4;
                    break;

                case ObneTec.MTEnum.CalPort.port34:
                    pX = ObneTec.MTEnum.PortNumberEnum.Port3;
                    pY = ObneTec.MTEnum.PortNumberEnum.Port4;
                    break;

                default: break;
            }
        }


        /// <summary>
        /// eTWOPORT_CAL_ENHANCED_RESPONSE maps to Reflection1Port, eTWOPORT_CAL_OSL to OSL and
        /// eTWOPORT_CAL_OPEN_ONLY to OpenOnly; any other two-port type gives Transmission.
        /// </summary>
        public static ObneTec.MTEnum.CalType ConvertTwoPortCalTypeToCalType(ObneTec.MTEnum.TwoPortCalType type)
        {
            ObneTec.MTEnum.CalType ret = ObneTec.MTEnum.CalType.Transmission;
            switch (type)
            {
                case ObneTec.MTEnum.TwoPortCalType.eTWOPORT_CAL_ENHANCED_RESPONSE: ret = ObneTec.MTEnum.CalType.Reflection1Port; break;
                case ObneTec.MTEnum.TwoPortCalType.eTWOPORT_CAL_OSL: ret = ObneTec.MTEnum.CalType.OSL; break;
                case ObneTec.MTEnum.TwoPortCalType.eTWOPORT_CAL_OPEN_ONLY: ret = ObneTec.MTEnum.CalType.OpenOnly; break;
                default: break;
            }
            return ret;
        }

        /// <summary>
        /// eTERM_FRL_PLUS maps to FRLPlus, eTERM_TFRL to TFRL and eTERM_1P1TH_CAL to
        /// TwoPortCalibration; anything else gives FRLPlus.
        /// </summary>
        public static ObneTec.MTEnum.CalType ConvertTFRCalTypeToCalType(ObneTec.MTEnum.TFRCalType type)
        {
            ObneTec.MTEnum.CalType ret = ObneTec.MTEnum.CalType.FRLPlus;
            switch (type)
            {
                case ObneTec.MTEnum.TFRCalType.eTERM_FRL_PLUS: ret = ObneTec.MTEnum.CalType.FRLPlus; break;
                case ObneTec.MTEnum.TFRCalType.eTERM_TFRL: ret = ObneTec.MTEnum.CalType.TFRL; break;
                case ObneTec.MTEnum.TFRCalType.eTERM_1P1TH_CAL: ret = ObneTec.MTEnum.CalType.TwoPortCalibration; break;
                default: break;
            }
            return ret;
        }

        /// <summary>
        /// Ports 1 to 4 map to port1 to port4; every other value, including the Port5 entries,
        /// falls back to port1.
        /// </summary>
        public static ObneTec.MTEnum.CalPort ConvertPortNumToCalPort(ObneTec.MTEnum.PortNumberEnum p)
        {
            ObneTec.MTEnum.CalPort retVal = ObneTec.MTEnum.CalPort.port1;
            switch (p)
            {
                case ObneTec.MTEnum.PortNumberEnum.Port1_1stParam: retVal = ObneTec.MTEnum.CalPort.port1; break;
                case ObneTec.MTEnum.PortNumberEnum.Port2_2ndParam: retVal = ObneTec.MTEnum.CalPort.port2; break;
                case ObneTec.MTEnum.PortNumberEnum.Port3: retVal = ObneTec.MTEnum.CalPort.port3; break;
                case ObneTec.MTEnum.PortNumberEnum.Port4: retVal = ObneTec.MTEnum.CalPort.port4; break;
                default: retVal = ObneTec.MTEnum.CalPort.port1; break;
            }
            return retVal;
        }

        

        /// <summary>
        /// Picks the calibration type for whether an external test set is connected, by family.
        /// With the test set, each family becomes one type: MA_FullReflection2Port, Transmission,
        /// FullReflection2Port or FullReflection1Port. Without it, the input is kept, except that
        /// Transmission becomes Reflection1Port. MA_OSL, MA_Transmission and unlisted types are
        /// returned as given.
        /// </summary>
        public static ObneTec.MTEnum.CalType GetAppropriateCalTypeBaseOnExtTestSet(ObneTec.MTEnum.CalType type, bool ExtTestSetConnected)
        {
            ObneTec.MTEnum.CalType ret = type;
            switch (type)
            {
                case ObneTec.MTEnum.CalType.MA_OSL: ret = ObneTec.MTEnum.CalType.MA_OSL; break;
                case ObneTec.MTEnum.CalType.MA_Reflection2Port:
                case ObneTec.MTEnum.CalType.MA_Twelveterm:
                case ObneTec.MTEnum.CalType.MA_FullReflection2Port:
                    if (ExtTestSetConnected)
                    {
                        ret = ObneTec.MTEnum.CalType.MA_FullReflection2Port;
                    }
                    else
                    {
                        ret = type;
                    } break;
                case ObneTec.MTEnum.CalType.MA_Transmission: ret = ObneTec.MTEnum.CalType.MA_Transmission; break;
                case ObneTec.MTEnum.CalType.Reflection1Port:
                case ObneTec.MTEnum.CalType.Transmission:
                    if (ExtTestSetConnected)
                    {
                        ret = ObneTec.MTEnum.CalType.Transmission;
                    }
                    else
                    {
                        ret = ObneTec.MTEnum.CalType.Reflection1Port;
                    }
                    break;
                // OSL and OpenOnly become Transmission when the test set is present. Without it
                // they stay as they are, rather than becoming Reflection1Port.
                case ObneTec.MTEnum.CalType.OSL:
                case ObneTec.MTEnum.CalType.OpenOnly:
                    if (ExtTestSetConnected)
                    {
                        ret = ObneTec.MTEnum.CalType.Transmission;
                    }
                    else
                    {
                        ret = type;
                    }
                    break;
                case ObneTec.MTEnum.CalType.Reflection2Port:
                case ObneTec.MTEnum.CalType.Twelveterm:
                case ObneTec.MTEnum.CalType.FullReflection2Port:
                    if (ExtTestSetConnected)
                    {
                        ret = ObneTec.MTEnum.CalType.FullReflection2Port;
                    }
                    else
                    {
                        ret = type;
                    }
                    break;
                case ObneTec.MTEnum.CalType.TFRL:
                case ObneTec.MTEnum.CalType.TwoPortCalibration:
                case ObneTec.MTEnum.CalType.FRLPlus:
                case ObneTec.MTEnum.CalType.FullReflection1Port:
                    if (ExtTestSetConnected)
                    {
                        ret = ObneTec.MTEnum.CalType.FullReflection1Port;
                    }
                    else
                    {
                        ret = type;
                    }
                    break;
                default: break;
            }
            return ret;
        }
        /// <summary>
        /// Uses the same families as the two-argument overload, but without a test set the type
        /// comes from existingCal instead. The MA and reflection families pick the Twelveterm form
        /// when existingCal.PortSelection is port12 and the Reflection2Port form otherwise. The TFR
        /// and two-port families take the type stored in existingCal's sub-sets. existingCal is
        /// read only on these no-test-set paths.
        /// </summary>
        public static ObneTec.MTEnum.CalType GetAppropriateCalTypeBaseOnExtTestSet(ObneTec.MTEnum.CalType type,
                                                                                bool ExtTestSetConnected,
                                                                                ObneTec.PostProcessing.Calibration.ICommonRFCalParams existingCal)
        {
            ObneTec.MTEnum.CalType ret = type;
            switch (type)
            {
                case ObneTec.MTEnum.CalType.MA_OSL: ret = ObneTec.MTEnum.CalType.MA_OSL; break;
                case ObneTec.MTEnum.CalType.MA_Reflection2Port:
                case ObneTec.MTEnum.CalType.MA_Twelveterm:
                case ObneTec.MTEnum.CalType.MA_FullReflection2Port:
                    if (ExtTestSetConnected)
                    {
                        ret = ObneTec.MTEnum.CalType.MA_FullReflection2Port;
                    }
                    else
                    {
                        ret = ObneTec.MTEnum.CalType.MA_Reflection2Port;
                        if (existingCal.PortSelection == ObneTec.MTEnum.CalPort.port12)
                        {
                            ret = ObneTec.MTEnum.CalType.MA_Twelveterm;
                        }
                    } break;
                case ObneTec.MTEnum.CalType.MA_Transmission: ret = ObneTec.MTEnum.CalType.MA_Transmission; break;
                case ObneTec.MTEnum.CalType.TFRL:
                case ObneTec.MTEnum.CalType.TwoPortCalibration:
                case ObneTec.MTEnum.CalType.FRLPlus:
                case ObneTec.MTEnum.CalType.FullReflection1Port:
                    if (ExtTestSetConnected)
                    {
                        ret = ObneTec.MTEnum.CalType.FullReflection1Port;
                    }
                    else
                    {
                        // The stored type comes from the sub-set at TransmissionPort.twelve and is
                        // mapped the same way as in ConvertTFRCalTypeToCalType, written inline. An
                        // unlisted stored type leaves ret equal to the input type.
                        switch (existingCal.TFRCalSubSets[ObneTec.MTEnum.TransmissionPort.twelve].CalType)
                        {
                            case ObneTec.MTEnum.TFRCalType.eTERM_FRL_PLUS: ret = ObneTec.MTEnum.CalType.FRLPlus; break;
                            case ObneTec.MTEnum.TFRCalType.eTERM_TFRL: ret = ObneTec.MTEnum.CalType.TFRL; break;
                            case ObneTec.MTEnum.TFRCalType.eTERM_1P1TH_CAL: ret = ObneTec.MTEnum.CalType.TwoPortCalibration; break;

                            default: break;
                        }
                    }
                    break;
                case ObneTec.MTEnum.CalType.Reflection1Port:
                case ObneTec.MTEnum.CalType.OSL:
                case ObneTec.MTEnum.CalType.OpenOnly:
                case ObneTec.MTEnum.CalType.Transmission:
                    if (ExtTestSetConnected)
                    {
                        ret = ObneTec.MTEnum.CalType.Transmission;
                    }
                    else
                    {
                        // Uses the cal1 two-port sub-set with the same mapping as
                        // ConvertTwoPortCalTypeToCalType, except that an unlisted stored type
                        // keeps the input type instead of giving Transmission.
                        switch (existingCal.TwoPortSubSets[ObneTec.MTEnum.CalNum.cal1].CalType)
                        {
                            case ObneTec.MTEnum.TwoPortCalType.eTWOPORT_CAL_ENHANCED_RESPONSE: ret = ObneTec.MTEnum.CalType.Reflection1Port; break;
                            case ObneTec.MTEnum.TwoPortCalType.eTWOPORT_CAL_OSL: ret = ObneTec.MTEnum.CalType.OSL; break;
                            case ObneTec.MTEnum.TwoPortCalType.eTWOPORT_CAL_OPEN_ONLY: ret = ObneTec.MTEnum.CalType.OpenOnly; break;
                            default: break;
                        }
                    }
                    break;
                case ObneTec.MTEnum.CalType.Reflection2Port:
                case ObneTec.MTEnum.CalType.Twelveterm:
                case ObneTec.MTEnum.CalType.FullReflection2Port:
                    if (ExtTestSetConnected)
                    {
                        ret = ObneTec.MTEnum.CalType.FullReflection2Port;
                    }
                    else
                    {
                        ret = ObneTec.MTEnum.CalType.Reflection2Port;
                        if (existingCal.PortSelection == ObneTec.MTEnum.CalPort.port12)
                        {
                            ret = ObneTec.MTEnum.CalType.Twelveterm;
                        }
                    }
                    break;

                default: break;
            }
            return ret;
        }
#endregion

        /// <summary>
        /// Resizes list in place to size entries, each set to IntMTConstants.OneComplex, under a
        /// lock on the list object, and trims capacity when more than 3000 slots are spare after
        /// shrinking. Unlike ComputeNewListSize, a list that already has the requested size keeps
        /// its values untouched.
        /// </summary>
        public static void CreateNewFloatComplexList(List<FloatComplex> list, int size)
        {
            lock (list)
            {
                int newSize = size;
                List<FloatComplex> locList = list;
                if (newSize > locList.Count)
                {
                    int diff = newSize - locList.Count;

                    for (int i = 0; i < locList.Count; ++i)
                    {
                        locList[i] = IntMTConstants.OneComplex;
                    }

                    for (int i = 0; i < diff; ++i)
                    {
                        locList.Add(IntMTConstants.OneComplex);
                    }
                }

                // After growing, Count equals newSize, so this second test is skipped; it runs
                // only when the list started longer than size.
                if (newSize < locList.Count)
                {
                    int rangeCount = locList.Count - newSize;

                    int index = newSize;
                    locList.RemoveRange(index, rangeCount);
                    for (int i = 0; i < locList.Count; ++i)
                    {
                        locList[i] = IntMTConstants.OneComplex;
                    }


                    // This call resolves to the FloatComplex overload of CallTrimExcess. Capacity
                    // is set after TrimExcess so that capacity drops to Count even when TrimExcess
                    // leaves it alone.
                    if (CallTrimExcess(locList))
                    {
                        locList.TrimExcess();
                        locList.Capacity = locList.Count;
                    }
                }
            }
        }

        /// <summary>
        /// Diagonal terms S11, S22, S33 and S44 return false, the twelve off-diagonal terms return
        /// true, and so does any unlisted value, because ret starts true.
        /// </summary>
        public static bool IsTermTransmissive(ObneTec.MTEnum.SparamSXPEnum term)
        {
            bool ret = true;
            switch (term)
            {
                case ObneTec.MTEnum.SparamSXPEnum.S11:
                case ObneTec.MTEnum.SparamSXPEnum.S22:
                case ObneTec.MTEnum.SparamSXPEnum.S33:
                case ObneTec.MTEnum.SparamSXPEnum.S44:
                    ret = false;
                    break;
                case ObneTec.MTEnum.SparamSXPEnum.S12:
                case ObneTec.MTEnum.SparamSXPEnum.S13:
                case ObneTec.MTEnum.SparamSXPEnum.S14:
                case ObneTec.MTEnum.SparamSXPEnum.S21:
                case ObneTec.MTEnum.SparamSXPEnum.S23:
                case ObneTec.MTEnum.SparamSXPEnum.S24:
                case ObneTec.MTEnum.SparamSXPEnum.S31:
                case ObneTec.MTEnum.SparamSXPEnum.S32:
                case ObneTec.MTEnum.SparamSXPEnum.S34:
                case ObneTec.MTEnum.SparamSXPEnum.S41:
                case ObneTec.MTEnum.SparamSXPEnum.S42:
                case ObneTec.MTEnum.SparamSXPEnum.S43:
                    ret = true;
                    break;
                default: break;
            }
            return ret;
        }
    }

}
