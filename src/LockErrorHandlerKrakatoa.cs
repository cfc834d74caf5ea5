/*
 * Turns the lock-error bits reported by the DSP into a short letter code and writes a detailed
 * entry to the service log. ParseLockErrors and ParseLockErrorsWOTime load the raw bits into the
 * shared ErrorBits field and build the code string from them. They then pass that string, together
 * with the full LOCK_ERROR_INFO record, to the third GenerateLockErrorMsg overload, log the result
 * and return the code. ParseVesuviusLockErrors takes a different error source and logs only when
 * that source reports an error. Every log entry places the LCKINFO legend right after its
 * timestamp line.
 */
namespace VallaLio.Impl
{
	using System;
	using System.Runtime;
	using System.Runtime.Serialization.Formatters;
	using System.Runtime.Serialization.Formatters.Soap;
	using System.Threading;
	using ObneTec;
using AC_ManagedDspTypes;
using ObneTec.Utilities;

	/// <summary>
	/// The only state carried between calls is ErrorBits, and each parse method clears and reloads
	/// it before use, so a result never includes bits from an earlier call.
	/// </summary>
	internal class LockErrorHandlerKrakatoa
	{
		#region Members
		private const string RefPhaseLock = "A";
		private const string PLLSrc1Locked = "B";
		private const string PLLLoLocked = "C";
		private const string IFNormalLocked = "D";

		/// <summary>
		/// This is only read and written through LockErrorInfo; the parse methods take their record
		/// as an argument instead of reading this field.
		/// </summary>
		private DspConst.LOCK_ERROR_INFO lockErrorInfo;
		private BitFieldClass errorBits;

		internal BitFieldClass ErrorBits
		{
			get{return errorBits;}
			set{errorBits = value;}
		}
		public DspConst.LOCK_ERROR_INFO LockErrorInfo
		{
			get{return lockErrorInfo;}
			set{lockErrorInfo = value;}
		}
		#endregion
		#region Constructor
		public LockErrorHandlerKrakatoa()
		{
			ErrorBits = new BitFieldClass(BitFieldClass.Flag.Clear);
		}
		#endregion
		#region private Methods

		/// <summary>
		/// Builds an entry from the error's own message and time, the legend, the point number and
		/// the frequency. Unlike the other builders, its last line has no ";\r\n" terminator.
		/// </summary>
		private string GenerateLockErrorMsg(IVesuviusLockedError info, double freq)
		{
			string CrLf = ";\r\n";
			string msg = info.Message + ": "+"\r\n";
			msg = msg + "Time Occured: " + info.Time.ToString() + CrLf;
			msg = msg + LCKINFO + "\r\n";
			msg = msg + "-------------------------------------------" + CrLf;
			msg = msg + "PointNumber: " + info.PointNumber.ToString() + CrLf;
			msg = msg + "Frequency:   " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(freq, Terminator.TerminatorType.Hz);
			return msg;
		}

		/// <summary>
		/// Uses the same layout as the two-argument overload, but puts the caller's identifier on a
		/// line of its own first and adds power in decibels and temperature in Celsius at the end.
		/// The floats are widened to double because the formatting helper is called with double
		/// values.
		/// </summary>
		private string GenerateLockErrorMsg(IVesuviusLockedError info, double freq, string identifier, float pwr, float temperature)
		{
			string CrLf = ";\r\n";
			string msg = identifier + "\r\n" + info.Message + ": " + "\r\n";
			msg = msg + "Time Occured: " + info.Time.ToString() + CrLf;
			msg = msg + LCKINFO + "\r\n";
			msg = msg + "-------------------------------------------" + CrLf;
			msg = msg + "PointNumber: " + info.PointNumber.ToString() + CrLf;
			msg = msg + "Frequency:   " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(freq, Terminator.TerminatorType.Hz) + CrLf;
			msg = msg + "PwrLevel:    " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero((double)pwr, Terminator.TerminatorType.Decibels) + CrLf;
			msg = msg + "Temperature[In Celcius]: " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero((double)temperature, Terminator.TerminatorType.Celsius) + CrLf;
			return msg;
		}

		/// <summary>
		/// The record carries no time of its own, so the entry is stamped with DateTime.Now at the
		/// moment it is built. Frequencies go through the unit helper, DAC and offset values print
		/// as plain numbers, and the control and register words print as uppercase hex after "0x",
		/// so a value of 255 appears as "0xFF".
		/// </summary>
		private string GenerateLockErrorMsg(DspConst.LOCK_ERROR_INFO info, string errorStr)
		{
			string CrLf = ";\r\n";
			string msg = errorStr + ": "+"\r\n";
			msg = msg + "Time Occured: " + DateTime.Now.ToString() + CrLf;
			msg = msg + LCKINFO + "\r\n";
			msg = msg + "-------------------------------------------" + CrLf;
			msg = msg + "Driving Port: " + info.Driving_Port.ToString() + CrLf;
			msg = msg + "Src 1 Internal Power: " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero((double)info.src1_power, Terminator.TerminatorType.Decibels) + CrLf;
			msg = msg + "Src1 Freq: " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(info.src1_freq, Terminator.TerminatorType.Hz) + CrLf;
			msg = msg + "Src1 Main Freq: " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(info.src1_main_freq, Terminator.TerminatorType.Hz) + CrLf;
			msg = msg + "Src1 Offset Freq: " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(info.src1_ofst_freq, Terminator.TerminatorType.Hz) + CrLf;
			msg = msg + "Src1 DDS Freq: " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(info.src1_dds_freq, Terminator.TerminatorType.Hz) + CrLf;
			msg = msg + "Src1 Het Freq: " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(info.src1_het_freq, Terminator.TerminatorType.Hz) + CrLf;
			msg = msg + "Src1 Pretune DAC: " + info.src1_pretune_dac.ToString() + CrLf;
			msg = msg + "Src1 Level DAC: " + info.src1_level_dac.ToString() + CrLf;
			msg = msg + "Src1 Shaper DAC: " + info.src1_shaper_dac.ToString() + CrLf;
			msg = msg + "LO1 Freq: " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(info.lo1_freq, Terminator.TerminatorType.Hz) + CrLf;
			msg = msg + "LO1 Main Freq: " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(info.lo1_main_freq, Terminator.TerminatorType.Hz) + CrLf;
			msg = msg + "LO1 Offset Freq: " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(info.lo1_ofst_freq, Terminator.TerminatorType.Hz) + CrLf;
			msg = msg + "LO1 DDS Freq: " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(info.lo1_dds_freq, Terminator.TerminatorType.Hz) + CrLf;
			msg = msg + "LO1 Het Freq: " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(info.lo1_het_freq, Terminator.TerminatorType.Hz) + CrLf;
			msg = msg + "LO1 Pretune DAC: " + info.lo1_pretune_dac.ToString() + CrLf;
			msg = msg + "LO1 Level DAC: " + info.lo1_level_dac.ToString() + CrLf;
			msg = msg + "Common Offset: " + info.common_offset.ToString() + CrLf;
			msg = msg + "A0_BS1 Control Bits: 0x" + info.a0_bs1_control_bits.ToString("X") + CrLf;
			msg = msg + "IF Freq: " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(info.IF_freq, Terminator.TerminatorType.Hz) + CrLf;
			msg = msg + "A4_BS1: 0x" + info.a4_bs1.ToString("X") + CrLf;
			msg = msg + "A6_BS1: 0x" + info.a6_bs1.ToString("X") + CrLf;
			msg = msg + "A7_BS1: 0x" + info.a7_bs1.ToString("X") + CrLf;
			msg = msg + "A16_BS1: 0x" + info.a16_bs1.ToString("X") + CrLf;
			msg = msg + "A17_BS1: 0x" + info.a17_bs1.ToString("X") + CrLf;
			msg = msg + "A18_BS1: 0x" + info.a18_bs1.ToString("X") + CrLf;
			return msg;
		}
		#endregion
		#region Internal Methods
		/// <summary>
		/// Returns the code string and sets alcUnlevelDectected to true when bit six is found. It
		/// never sets the flag back to false, so a caller that passes true gets the ";" separator
		/// even when this call found no ALC error.
		/// </summary>
		public string ParseLockErrors(DspConst.LOCK_ERROR_INFO info, ref bool alcUnlevelDectected)
		{
			string strl = "";
			// ErrorBits is cleared, loaded with lock_err_bits and passed through SetToggle with
			// the seven-bit flag. It is then copied into bitField, so bit six can be removed from
			// the copy while ErrorBits keeps it for the letter tests.
			ErrorBits.ClearField();
			ErrorBits.Mask = info.lock_err_bits;
			ErrorBits.SetToggle(BitFieldClass.Flag.AllSevenBits);
			BitFieldClass bitField = new BitFieldClass(ErrorBits.Mask);
			
			
			// When no bit is on, the else branch logs and returns "Unknown Lock Errors: ".
			if (ErrorBits.AnyOn())
			{
				if (ErrorBits.AnyOn(BitFieldClass.Flag.BitSix))
				{
					strl += "Src1 ALC Unleveled";
					alcUnlevelDectected = true;
					// Clearing bit six in the copy turns the next test into "is any error other
					// than ALC left?". With bit six alone, the result is just "Src1 ALC Unleveled"
					// with no "Lock Errors:" section.
					bitField.SetOff(BitFieldClass.Flag.BitSix);
				}

				if (bitField.AnyOn())
				{
					if (alcUnlevelDectected)
					{
						strl += ";";
					}

					strl += "Lock Errors: ";
					// When every bit in the seven-bit flag is on, the fixed text "ABCDEFGH" is
					// used. Otherwise letters are appended in bit order, not in alphabetical
					// order. For example, bits zero, two and six on give "Src1 ALC Unleveled;Lock
					// Errors: DC".
					if (ErrorBits.AllOn(BitFieldClass.Flag.AllSevenBits))
					{
						strl += "ABCD";
						strl += "EFGH";
					}
					else
					{
						if (ErrorBits.AnyOn(BitFieldClass.Flag.BitZero))
						{
							strl += "D";
						}
						if (ErrorBits.AnyOn(BitFieldClass.Flag.BitOne))
						{
							strl += "F";
						}
						if (ErrorBits.AnyOn(BitFieldClass.Flag.BitTwo))
						{
							strl += "C";
						}
						if (ErrorBits.AnyOn(BitFieldClass.Flag.BitThree))
						{
							strl += "E";
						}
						if (ErrorBits.AnyOn(BitFieldClass.Flag.BitFour))
						{
							strl += "B";
						}
						if (ErrorBits.AnyOn(BitFieldClass.Flag.BitFive))
						{
							strl += "A";
						}
						if (bitField.AnyOn(BitFieldClass.Flag.BitSix))
						{
							strl += "G";
						}
						if (ErrorBits.AnyOn(BitFieldClass.Flag.BitSeven))
						{
							strl += "H";
						}
					}
				}

				// The known-error case and the unknown case below both write the full record to
				// the service log, each with its own code string.
				MtELWrapper.WriteErrorToServiceLog(GenerateLockErrorMsg(info, strl));
			}
			else
			{
				strl += "Unknown Lock Errors: ";
				MtELWrapper.WriteErrorToServiceLog(GenerateLockErrorMsg(info, strl));
			}
			return strl;
		}
		/// <summary>
		/// Only logs and returns nothing; nothing is written when IsAnyError is false.
		/// </summary>
		public void ParseVesuviusLockErrors(IVesuviusLockedError lockErr,
											double freq,
											float pwr,
											float temperature,
											string identifier)
		{
			if (lockErr.IsAnyError)
			{
				MtELWrapper.WriteErrorToServiceLog(GenerateLockErrorMsg(lockErr, freq, identifier, pwr, temperature));
			}
		}
		/// <summary>
		/// Follows the same steps as ParseLockErrors, but the all-bits text is "ABCDEFH" and no "G"
		/// is ever appended. Because strl starts empty, the logged string and the returned
		/// lockErrStr hold the same text.
		/// </summary>
		public string ParseLockErrorsWOTime(DspConst.LOCK_ERROR_INFO info, ref bool alcUnlevelDectected)
		{
			string strl = "";
			string lockErrStr = "";
			ErrorBits.ClearField();
			ErrorBits.Mask = info.lock_err_bits;
			ErrorBits.SetToggle(BitFieldClass.Flag.AllSevenBits);
			BitFieldClass bitField = new BitFieldClass(ErrorBits.Mask);


			if (ErrorBits.AnyOn())
			{
				if (ErrorBits.AnyOn(BitFieldClass.Flag.BitSix))
				{
					lockErrStr += "Src1 ALC Unleveled";
					alcUnlevelDectected = true;
					bitField.SetOff(BitFieldClass.Flag.BitSix);
				}

				if (bitField.AnyOn())
				{
					if (alcUnlevelDectected)
					{
						lockErrStr += ";";
					}

					lockErrStr += "Lock Errors: ";
					if (ErrorBits.AllOn(BitFieldClass.Flag.AllSevenBits))
					{
						lockErrStr += "ABCD";
						lockErrStr += "EFH";
					}
					else
					{
						if (ErrorBits.AnyOn(BitFieldClass.Flag.BitZero))
						{
							lockErrStr += "D";
						}
						if (ErrorBits.AnyOn(BitFieldClass.Flag.BitOne))
						{
							lockErrStr += "F";
						}
						if (ErrorBits.AnyOn(BitFieldClass.Flag.BitTwo))
						{
							lockErrStr += "C";
						}
						if (ErrorBits.AnyOn(BitFieldClass.Flag.BitThree))
						{
							lockErrStr += "E";
						}
						if (ErrorBits.AnyOn(BitFieldClass.Flag.BitFour))
						{
							lockErrStr += "B";
						}
						if (ErrorBits.AnyOn(BitFieldClass.Flag.BitFive))
						{
							lockErrStr += "A";
						}
						if (ErrorBits.AnyOn(BitFieldClass.Flag.BitSeven))
						{
							lockErrStr += "H";
						}
					}
				}

				strl += lockErrStr;
				MtELWrapper.WriteErrorToServiceLog(GenerateLockErrorMsg(info, strl));
			}
			else
			{
				// This assigns rather than appends, but lockErrStr is still empty at this point,
				// so the result matches the other method.
				lockErrStr = "Unknown Lock Errors: ";
				strl += lockErrStr;
				MtELWrapper.WriteErrorToServiceLog(GenerateLockErrorMsg(info, strl));
			}
			return lockErrStr;
		}
		#endregion

		#region Constant
		private static string LCKINFO =
			"*Note: A:Src1 PLL1 Unlocked, B:Src1 PLL2 Unlocked, C:Src1 Unleveled \r\n" +
			"        D:Src2 PLL1 Unlocked, E:Src2 PLL2 Unlocked \r\n" +
			"        F:Src2 Unleveled, G:LO PLL1 Unlocked \r\n" +
			"        H:LO PLL2 Unlocked , I:External 10MHz Unlocked \r\n" +
			"        J:Src1 PLL1 Unlocked Post Measurement, K:Src1 PLL2 Unlocked Post Measurement\r\n" +
			"        L:Src1 Level Unlocked Post Measurement, M:Src2 PLL1 Unlocked Post Measurement\r\n" +
			"        N:Src2 PLL2 Unlocked Post Measurement,  O:Src2 Level Unlocked Post Measurement\r\n" +
			"        P:LO PLL1 Unlocked Post Measurement, Q:LO PLL2 Unlocked Post Measurement\r\n" +
			"        R:External 10MHz Unlocked Post Measurement\r\n";
		#endregion
	}
}
