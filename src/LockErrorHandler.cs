/*
 * Turns lock-error reports into text and writes each one to the service log through
 * MtELWrapper.WriteErrorToServiceLog. The two Parse methods that take DspConst.LOCK_ERROR_INFO
 * decode lock_err_bits into a short summary of letter codes. They set the caller's ALC flag when
 * bit six is reported, log a full register dump headed by that summary, and return the summary.
 * ParseVesuviusLockErrors logs an extended report only when the error object says an error is
 * present. Both bit parsers reuse the single BitFieldClass held in ErrorBits, and each call clears
 * and reloads it before testing.
 */
using System;


using AC_ManagedDspTypes;
using ObneTec;
using ObneTec.Utilities;

namespace VallaLio.Impl
{
    class LockErrorHandler    
    {
        #region ErrorInfo
        /// <summary>
        /// Scratch field shared by both bit parsers; it starts clear from the constructor and is
        /// overwritten at the start of each parse, so it only reflects the latest call.
        /// </summary>
        internal BitFieldClass ErrorBits { get { return errorBits; } set { errorBits = value; } }

        public DspConst.LOCK_ERROR_INFO LockErrorInfo { get { return lockErrorInfo; } set { lockErrorInfo = value; } }
        #endregion

        #region MemberVariables
        private DspConst.LOCK_ERROR_INFO lockErrorInfo;
        private BitFieldClass errorBits;
        #endregion


        public LockErrorHandler()
        {
            ErrorBits = new BitFieldClass(BitFieldClass.Flag.Clear);
        }

        /// <summary>
        /// Legend placed in every report, mapping the summary's letter codes to lock signals; its
        /// embedded CRLFs and indentation go into the log exactly as written.
        /// </summary>
        private static string LCKINFO = "*Note: A:RefPhaseLock, B:PLL Src1 Lock, C:PLL LO Lock \r\n"+
                                        "           D:IF Normalized Lock, E:PLL Src1 Post Lock \r\n"+
                                        "           F:PLL LO Post Lock, G:IF Normalized Post Lock \r\n";
        /// <summary>
        /// Short report for an IVesuviusLockedError: message, the error object's own time, legend,
        /// point number and frequency in hertz units. The frequency line is the only field not
        /// closed by the ';' CRLF separator.
        /// </summary>
        string GenerateLockErrorMsg(IVesuviusLockedError info, double freq )
        {            
            string devide = ";\r\n";
            string msg = info.Message + ": \r\n";
            msg += "Time Occured: " + info.Time.ToString() + devide;
            msg += LCKINFO + "\r\n";
            msg += "-------------------------------------------" + devide;
            msg += "PointNumber: " + info.PointNumber.ToString() + devide;
            msg += "Frequency:   " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(freq, Terminator.TerminatorType.Hertz);
            

            return msg;
        }

        /// <summary>
        /// Same layout as the overload above, with an identifier line first and power in dBm and
        /// temperature in degrees Celsius after the frequency; every field here ends with the
        /// separator.
        /// </summary>
        string GenerateLockErrorMsg(IVesuviusLockedError info, double freq , string identifier, float pwr,float temperature)
        {
            string devide = ";\r\n";
            string msg = identifier + "\r\n" + info.Message + ": \r\n";
            msg += "Time Occured: " + info.Time.ToString() + devide;
            msg += LCKINFO + "\r\n";
            msg += "-------------------------------------------" + devide;
            msg += "PointNumber: " + info.PointNumber.ToString() + devide;
            msg += "Frequency:   " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(freq, Terminator.TerminatorType.Hertz) + devide;
            msg += "PwrLevel:    " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(pwr, Terminator.TerminatorType.DBm) + devide;
            msg += "Temperature[In Celcius]: " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(temperature, Terminator.TerminatorType.DegC) + devide;
            return msg;
        }

        /// <summary>
        /// Full dump for a DSP lock error, headed by the summary passed in. The time is
        /// DateTime.Now at the call, not a value from the struct. Frequencies and powers go through
        /// UnitConversion, DAC and offset counts print in decimal, and the bit-switch and control
        /// values print in uppercase hex after '0x'; for example, 255 prints as 0xFF.
        /// </summary>
        string GenerateLockErrorMsg(DspConst.LOCK_ERROR_INFO info,string errorStr)
        {
            string devide = ";\r\n";
            string msg = errorStr + ": \r\n";
            msg += "Time Occured: " + DateTime.Now.ToString() + devide;
            msg += LCKINFO + "\r\n";
            msg += "-------------------------------------------" + devide;
            msg += "Driving Port: " + info.Driving_Port.ToString() + devide;
            msg += "Src 1 Internal Power: " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(info.src1_power, Terminator.TerminatorType.DBm) + devide;
            msg += "Src1 Freq: " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(info.src1_freq, Terminator.TerminatorType.Hertz) + devide;
            msg += "Src1 Main Freq: " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(info.src1_main_freq, Terminator.TerminatorType.Hertz) + devide;
            msg += "Src1 Offset Freq: " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(info.src1_ofst_freq, Terminator.TerminatorType.Hertz) + devide;
            msg += "Src1 DDS Freq: " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(info.src1_dds_freq, Terminator.TerminatorType.Hertz) + devide;
            msg += "Src1 Het Freq: " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(info.src1_het_freq, Terminator.TerminatorType.Hertz) + devide;
            msg += "Src1 Pretune DAC: " + info.src1_pretune_dac.ToString() + devide;
            msg += "Src1 Level DAC: " + info.src1_level_dac.ToString() + devide;
            msg += "Src1 Shaper DAC: " + info.src1_shaper_dac.ToString() + devide;
            msg += "LO1 Freq: " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(info.lo1_freq, Terminator.TerminatorType.Hertz) + devide;
            msg += "LO1 Main Freq: " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(info.lo1_main_freq, Terminator.TerminatorType.Hertz) + devide;
            msg += "LO1 Offset Freq: " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(info.lo1_ofst_freq, Terminator.TerminatorType.Hertz) + devide;
            msg += "LO1 DDS Freq: " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(info.lo1_dds_freq, Terminator.TerminatorType.Hertz) + devide;
            msg += "LO1 Het Freq: " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(info.lo1_het_freq, Terminator.TerminatorType.Hertz) + devide;
            msg += "LO1 Pretune DAC: " + info.lo1_pretune_dac.ToString() + devide;
            msg += "LO1 Level DAC: " + info.lo1_level_dac.ToString() + devide;
            msg += "Common Offset: " + info.common_offset.ToString() + devide;
            msg += "A0_BS1 Control Bits: 0x" + info.a0_bs1_control_bits.ToString("X") + devide;
            msg += "IF Freq: " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(info.IF_freq, Terminator.TerminatorType.Hertz) + devide;
            msg += "A4_BS1: 0x" + info.a4_bs1.ToString("X") + devide;
            msg += "A6_BS1: 0x" + info.a6_bs1.ToString("X") + devide;
            msg += "A7_BS1: 0x" + info.a7_bs1.ToString("X") + devide;
            msg += "A16_BS1: 0x" + info.a16_bs1.ToString("X") + devide;
            msg += "A17_BS1: 0x" + info.a17_bs1.ToString("X") + devide;
            msg += "A18_BS1: 0x" + info.a18_bs1.ToString("X") + devide;

            return msg;
        }

        /// <summary>
        /// Letter codes for the first four legend entries; E to H are written as literals in the
        /// parsers.
        /// </summary>
        private const string RefPhaseLock = "A";
        private const string PLLSrc1Locked = "B";
        private const string PLLLoLocked = "C";
        private const string IFNormalLocked = "D";

        /// <summary>
        /// alcUnlevelDectected is only ever set to true here, never cleared. Its incoming value
        /// also decides whether the ';' separator is written, so a caller passing true gets the
        /// separator even when bit six is off this time.
        /// </summary>
        public string ParseLockErrors(DspConst.LOCK_ERROR_INFO info, ref bool alcUnlevelDectected)
        {
            string errorStr = "";
            // ErrorBits is cleared, loaded with the raw bits and then passed through SetToggle
            // with AllSevenBits. Every test below reads the field after that step, not
            // info.lock_err_bits directly.
            ErrorBits.ClearField();
            ErrorBits.Mask = info.lock_err_bits;
            ErrorBits.SetToggle(BitFieldClass.Flag.AllSevenBits);

            // Copy taken after that step, so bit six can be removed for the other-errors test
            // without changing ErrorBits.
            BitFieldClass tempErrorBits = new BitFieldClass(ErrorBits.Mask);            
            
            if (ErrorBits.AnyOn())
            {
                // Bit six is reported as ALC unleveled; it is taken out of the copy, so it is not
                // listed again as G in the individual-bit branch.
                if (ErrorBits.AnyOn(BitFieldClass.Flag.BitSix))
                {
                    errorStr += "Src1 ALC Unleveled";
                    alcUnlevelDectected = true;
                    tempErrorBits.SetOff(BitFieldClass.Flag.BitSix);
                }
                // Only bits other than six produce the 'Lock Errors:' part; for example, with only
                // bit six on, the summary is exactly 'Src1 ALC Unleveled'.
                if (tempErrorBits.AnyOn())
                {
                    if (alcUnlevelDectected)
                        errorStr += ";";

                    errorStr += "Lock Errors: ";

                    // When every bit in AllSevenBits tests on, the codes are written in legend
                    // order as one block instead of bit by bit.
                    if (ErrorBits.AllOn(BitFieldClass.Flag.AllSevenBits))
                    {
                        errorStr += RefPhaseLock;
                        errorStr += PLLSrc1Locked;
                        errorStr += PLLLoLocked;
                        errorStr += IFNormalLocked;
                        errorStr += "EFGH";
                    }
                    else
                    {

                        // Bits map to letters in this order, lowest bit first: 0 to D, 1 to F, 2
                        // to C, 3 to E, 4 to B, 5 to A, 7 to H. For example, bits 0 and 4 on with
                        // bit six off give 'Lock Errors: DB', and bits 2 and 6 give 'Src1 ALC
                        // Unleveled;Lock Errors: C'.
                        if (ErrorBits.AnyOn(BitFieldClass.Flag.BitZero))
                            errorStr += IFNormalLocked;
                        if (ErrorBits.AnyOn(BitFieldClass.Flag.BitOne))
                            errorStr += "F";
                        if (ErrorBits.AnyOn(BitFieldClass.Flag.BitTwo))
                            errorStr += PLLLoLocked;
                        if (ErrorBits.AnyOn(BitFieldClass.Flag.BitThree))
                            errorStr += "E";
                        if (ErrorBits.AnyOn(BitFieldClass.Flag.BitFour))
                            errorStr += PLLSrc1Locked;
                        if (ErrorBits.AnyOn(BitFieldClass.Flag.BitFive))
                            errorStr += RefPhaseLock;
                        if (tempErrorBits.AnyOn(BitFieldClass.Flag.BitSix))
                            errorStr += "G";
                        if (ErrorBits.AnyOn(BitFieldClass.Flag.BitSeven))
                            errorStr += "H";
                    }                    
                }

                // The dump is logged with the summary as its heading, whatever mix of bits was
                // found.
                MtELWrapper.WriteErrorToServiceLog(GenerateLockErrorMsg(info, errorStr));
            }
            else
            {
                // Reached when no bit tests on after the SetToggle step; the dump is still logged,
                // and this heading is also the return value.
                errorStr += "Unknown Lock Errors: ";
                MtELWrapper.WriteErrorToServiceLog(GenerateLockErrorMsg(info, errorStr));
            }

            return errorStr;
        }

        /// <summary>
        /// Nothing is logged unless lockErr.IsAnyError is true.
        /// </summary>
        public void ParseVesuviusLockErrors(IVesuviusLockedError lockErr, double freq, float pwr, float temperature, string identifier)
        {
            if (lockErr.IsAnyError)
            {
                MtELWrapper.WriteErrorToServiceLog(GenerateLockErrorMsg(lockErr, freq, identifier, pwr, temperature));
            }
        }
        /// <summary>
        /// Same decoding and logging as ParseLockErrors, except that G is never listed and the
        /// all-bits case writes 'ABCDEFH'. The method returns temp, which holds the same text as
        /// errorStr by the end of either branch.
        /// </summary>
        public string ParseLockErrorsWOTime(DspConst.LOCK_ERROR_INFO info, ref bool alcUnlevelDectected)
        {
            string errorStr = "";
            string temp = "";
            ErrorBits.ClearField();
            ErrorBits.Mask = info.lock_err_bits;
            ErrorBits.SetToggle(BitFieldClass.Flag.AllSevenBits);

            BitFieldClass tempErrorBits = new BitFieldClass(ErrorBits.Mask);            

            if (ErrorBits.AnyOn())
            {
                if (ErrorBits.AnyOn(BitFieldClass.Flag.BitSix))
                {
                    temp += "Src1 ALC Unleveled";
                    alcUnlevelDectected = true;
                    tempErrorBits.SetOff(BitFieldClass.Flag.BitSix);
                }
                if (tempErrorBits.AnyOn())
                {
                    if (alcUnlevelDectected)
                        temp += ";";

                    temp += "Lock Errors: ";

                    if (ErrorBits.AllOn(BitFieldClass.Flag.AllSevenBits))
                    {
                        temp += RefPhaseLock;
                        temp += PLLSrc1Locked;
                        temp += PLLLoLocked;
                        temp += IFNormalLocked;
                        temp += "EFH";
                    }
                    else
                    {
                        if (ErrorBits.AnyOn(BitFieldClass.Flag.BitZero))
                            temp += IFNormalLocked;
                        if (ErrorBits.AnyOn(BitFieldClass.Flag.BitOne))
                            temp += "F";
                        if (ErrorBits.AnyOn(BitFieldClass.Flag.BitTwo))
                            temp += PLLLoLocked;
                        if (ErrorBits.AnyOn(BitFieldClass.Flag.BitThree))
                            temp += "E";
                        if (ErrorBits.AnyOn(BitFieldClass.Flag.BitFour))
                            temp += PLLSrc1Locked;
                        if (ErrorBits.AnyOn(BitFieldClass.Flag.BitFive))
                            temp += RefPhaseLock;
                        if (ErrorBits.AnyOn(BitFieldClass.Flag.BitSeven))
                            temp += "H";
                    }                    
                }
                // errorStr is filled from temp so that the logged heading matches the returned
                // text.
                errorStr += temp;
                MtELWrapper.WriteErrorToServiceLog(GenerateLockErrorMsg(info, errorStr));
            }
            else
            {
                temp = "Unknown Lock Errors: ";
                errorStr += temp;
                MtELWrapper.WriteErrorToServiceLog(GenerateLockErrorMsg(info, errorStr    ));
            }          

            return temp;
        }

    }
}
