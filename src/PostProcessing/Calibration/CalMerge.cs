/*
 * Merges two stored RF calibration files into one coefficient collection and sets up the active
 * channel to use it. Perform checks that both file locations exist and loads a calibrator from
 * each. It rejects port layouts that do not fit the system configuration, then uses CheckIfValid
 * to require the same cal type, the same port selection and compatible receiver modes. It then has
 * the base cal merge both collections into coeffC and bounds-checks the merged point count.
 * Finally SetFinalRcvrMode switches the channel's receiver mode, and the merged frequencies are
 * loaded into the linear sweep.
 */
using System;
using System.Runtime.Serialization;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.PostProcessing;
using ObneTec.VNAException;


namespace VallaLio.Impl.PostProcessing.Calibration
{
	[Serializable]
	internal class CalMerge : CalOptions, ObneTec.PostProcessing.ICalMerge, ISerializable
	{
		public CalMerge()
		{
		}


		public CalMerge(IICommonRFCalParamAccess commonParam)
			: base(commonParam)
		{
		}


		/// <summary>
		/// Deserialization constructor; the class adds no serialized state, so everything is
		/// restored by the base class.
		/// </summary>
		protected CalMerge(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}


		/// <summary>
		/// Only the base class's data is written; any failure is logged and rethrown unchanged.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			try
			{
				base.GetObjectData(info, context);
			}
			catch (Exception ex)
			{
				MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of CalMerge", ex);
				throw;
			}
		}


		/// <summary>
		/// Perform sets this to the caller's firstFile name, not to the firstFileLoc path that is
		/// opened.
		/// </summary>
		public string FirstFilePathName
		{
			get
			{
				return firstFilePathName;
			}
			internal set
			{
				firstFilePathName = value;
			}
		}


		public string SecondFilePathName
		{
			get
			{
				return secondFilePathName;
			}
			internal set
			{
				secondFilePathName = value;
			}
		}


		/// <summary>
		/// Checks run in order and the first failure wins, so two files with different cal types
		/// report INCONSISTENT even if their receiver modes also differ.
		/// </summary>
		private CalFilesErrorEnum CheckIfValid(RFCalibrator calA, RFCalibrator calB)
		{
			if (!calA.CalExist)
			{
				return CalFilesErrorEnum.CAL_NONEXIST;
			}
			if (!calB.CalExist)
			{
				return CalFilesErrorEnum.CAL_NONEXIST;
			}
			if (calB.ExistingCal.CalType != calA.ExistingCal.CalType)
			{
				return CalFilesErrorEnum.INCONSISTENT;
			}
			if (calB.ExistingCal.PortSelection != calA.ExistingCal.PortSelection)
			{
				return CalFilesErrorEnum.INCONSISTENT;
			}
			if (!this.CheckIfReceiveModeCompatiable(calA, calB))
			{
				return CalFilesErrorEnum.DIFFERENT_FREQ_SETTING;
			}
			return CalFilesErrorEnum.PASS;
		}


		/// <summary>
		/// Equal modes match, except that two Panorama cals must also share a BandType. Different
		/// modes match only when one side is Panorama with IsBB set and the other is
		/// NormalTestSetConfig. For example, MultipleSrcConfig against NormalTestSetConfig returns
		/// false.
		/// </summary>
		private bool CheckIfReceiveModeCompatiable(RFCalibrator calA, RFCalibrator calB)
		{
			bool result = false;
			AppConfigType rcvrMode = this.getRcvrMode(calA);
			AppConfigType rcvrMode2 = this.getRcvrMode(calB);
			if (rcvrMode == rcvrMode2)
			{
				if (rcvrMode == AppConfigType.PanoramaConfig)
				{
					if (calA.ExistingCal.BBWaveSetup.BandType == calB.ExistingCal.BBWaveSetup.BandType)
					{
						result = true;
					}
				}
				else
				{
					result = true;
				}
			}
			else if (rcvrMode != AppConfigType.NormalTestSetConfig)
			{
				if (rcvrMode == AppConfigType.PanoramaConfig && calA.ExistingCal.BBWaveSetup.IsBB && rcvrMode2 == AppConfigType.NormalTestSetConfig)
				{
					result = true;
				}
			}
			else if (rcvrMode2 == AppConfigType.PanoramaConfig && calB.ExistingCal.BBWaveSetup.IsBB)
			{
				result = true;
			}
			return result;
		}


		/// <summary>
		/// Multiple-source setup takes precedence over the Panorama (BBWave) setup, which takes
		/// precedence over the stored RcvrConfig.
		/// </summary>
		private AppConfigType getRcvrMode(RFCalibrator cal)
		{
			AppConfigType result;
			if (cal.ExistingCal.MultipleSrcSetup.MsApplyInCal)
			{
				result = AppConfigType.MultipleSrcConfig;
			}
			else if (cal.ExistingCal.BBWaveSetup.ApplyInCal)
			{
				result = AppConfigType.PanoramaConfig;
			}
			else
			{
				result = cal.ExistingCal.RcvrConfig;
			}
			return result;
		}


		/// <summary>
		/// Returns false, leaving the channel untouched, when the chosen non-normal mode lacks its
		/// option: ModularBB_080 for Offset, ReceiverOffset_007 for all other modes.
		/// </summary>
		private bool SetFinalRcvrMode(RFCalibrator calA, RFCalibrator calB)
		{
			bool flag = true;
			bool isPanoMode = true;
			AppConfigType appConfigType = AppConfigType.NormalTestSetConfig;
			AppConfigType rcvrMode = this.getRcvrMode(calA);
			AppConfigType rcvrMode2 = this.getRcvrMode(calB);
			// Differing modes fall back to NormalTestSetConfig unless one side is Panorama;
			// CheckIfReceiveModeCompatiable has already limited those pairs to Panorama with
			// NormalTestSet.
			if (rcvrMode == rcvrMode2)
			{
				appConfigType = rcvrMode;
			}
			else if (rcvrMode == AppConfigType.PanoramaConfig || rcvrMode2 == AppConfigType.PanoramaConfig)
			{
				appConfigType = AppConfigType.PanoramaConfig;
			}
			if (appConfigType != AppConfigType.NormalTestSetConfig)
			{
				if (appConfigType == AppConfigType.Offset)
				{
					if (!SysConfig.OptionsAvailable.ModularBB_080)
					{
						appConfigType = AppConfigType.NormalTestSetConfig;
						flag = false;
					}
				}
				else if (!SysConfig.OptionsAvailable.ReceiverOffset_007)
				{
					appConfigType = AppConfigType.NormalTestSetConfig;
					flag = false;
				}
			}
			if (flag)
			{
				try
				{
					// Power-slope sweep types are replaced by LinearFrequency so that the merged
					// frequency list can be loaded as a linear sweep.
					if (SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.SweepType == SweepTypeEnum.PowerSlopePowerLevel || SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.SweepType == SweepTypeEnum.PowerSlopeFrequency)
					{
						SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.SweepType = SweepTypeEnum.LinearFrequency;
					}
					if (appConfigType == AppConfigType.PanoramaConfig)
					{
						// When only one file was a BB cal, panorama is turned on.
						if (calA.ExistingCal.BBWaveSetup.IsBB == calB.ExistingCal.BBWaveSetup.IsBB)
						{
							isPanoMode = calA.ExistingCal.BBWaveSetup.IsBB;
						}
						else
						{
							isPanoMode = true;
						}
						SysCtrl.ChannelCollection.ActiveChannel.TransmisionReflection.TestSet.IsPanorama = isPanoMode;
					}
					AppConfigType appConfigType2 = SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.AppConfigType;
					if (appConfigType2 != appConfigType)
					{
						SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.AppConfigType = appConfigType;
					}
				}
				catch (VNAArgumentException ex)
				{
					flag = false;
					throw ex;
				}
			}
			return flag;
		}


		/// <summary>
		/// calType is written as soon as validation passes, so it holds file A's type even when a
		/// later point-count check fails.
		/// </summary>
		public CalFilesErrorEnum Perform(string firstFile, string secondFile, string firstFileLoc, string secondFileLoc, ref IRFCalCoefficientCollection coeffC, ref CalType calType)
		{
			CalFilesErrorEnum calFilesErrorEnum = CalFilesErrorEnum.PASS;
			try
			{
				this.FirstFilePathName = firstFile;
				this.SecondFilePathName = secondFile;
				IRFCalCoefficientCollection irfcalCoefficientCollection = null;
				IRFCalCoefficientCollection irfcalCoefficientCollection2 = null;
				RFCalibrator calA = null;
				RFCalibrator calB = null;
				if (!this.CheckFileExist(firstFileLoc))
				{
					return CalFilesErrorEnum.FILE_NONEXIST;
				}
				if (!this.CheckFileExist(secondFileLoc))
				{
					return CalFilesErrorEnum.FILE_NONEXIST;
				}
				calA = this.GetRFCalibrator(firstFileLoc);
				calB = this.GetRFCalibrator(secondFileLoc);
				// Each file's port layout is checked against SysConfig before the two files are
				// compared with each other.
				if (RFCalibratorHelper.IsIncompatiblePortsInFile(calA, this.SysConfig))
				{
					return CalFilesErrorEnum.INCOMPATIBLE_REVERSE_SWITCH;
				}
				if (RFCalibratorHelper.IsIncompatiblePortsInFile(calB, this.SysConfig))
				{
					return CalFilesErrorEnum.INCOMPATIBLE_REVERSE_SWITCH;
				}
				calFilesErrorEnum = this.CheckIfValid(calA, calB);
				if (calFilesErrorEnum == CalFilesErrorEnum.PASS)
				{
					irfcalCoefficientCollection = calA.CoefficientsCollection;
					irfcalCoefficientCollection2 = calB.CoefficientsCollection;
					calType = calA.ExistingCal.CalType;
				}
				else
				{
					return calFilesErrorEnum;
				}
				// BaseCal is created lazily from the instrument model on first use.
				if (this.BaseCal == null)
				{
					this.BaseCal = CalFactory.orderCal(SysCtrl.NIVNAModel);
				}
				((RFCalCoefficientCollection)this.CommonRFStructures.ChannelComponents.RFCalNonInterpolativeCoefficientsTable).CreateCoefficientTable(this.CommonRFStructures.GetMaxErrorTermsNeeded(), irfcalCoefficientCollection.NumPoints);
				this.CommonRFStructures.CalType = calType;
				// The merged table is sized to the sum of both point counts as an upper bound. For
				// example, 201 + 201 gives room for 402 points, and MergeCal sets the real
				// NumPoints.
				coeffC = new RFCalCoefficientCollection(this.CommonRFStructures.ChanNum);
				((RFCalCoefficientCollection)coeffC).CreateCoefficientTable(this.CommonRFStructures.GetMaxErrorTermsNeeded(), irfcalCoefficientCollection.NumPoints + irfcalCoefficientCollection2.NumPoints);
				((RFCalCoefficientCollection)coeffC).CreateFreqList(irfcalCoefficientCollection.NumPoints + irfcalCoefficientCollection2.NumPoints);
				this.CommonRFStructures.BaseCal.MergeCal(irfcalCoefficientCollection, irfcalCoefficientCollection2, coeffC);
				// Both range checks return before SetFinalRcvrMode, so a rejected merge changes no
				// sweep or receiver settings.
				if (coeffC.NumPoints < 2)
				{
					calFilesErrorEnum = CalFilesErrorEnum.POINTS_LESS_THAN_TWO;
					return calFilesErrorEnum;
				}
				if (coeffC.NumPoints > this.SysConfig.MaxNumPointAvailable)
				{
					calFilesErrorEnum = CalFilesErrorEnum.POINTS_MORE_THAN_MAX;
					return calFilesErrorEnum;
				}
				if (calFilesErrorEnum == CalFilesErrorEnum.PASS)
				{
					try
					{
						if (this.SetFinalRcvrMode(calA, calB))
						{
							this.CommonRFStructures.ChannelComponents.LinearFrequencySweep.Frequency.InputFrequencyList(coeffC.FrequencyList);
						}
						else
						{
							// Reported when the needed receiver option is missing; the frequency
							// list is then not loaded.
							calFilesErrorEnum = CalFilesErrorEnum.RECEIVING_MODE_MISMATCH;
						}
					}
					catch (VNAArgumentException)
					{
						// The status is set but the exception is rethrown, so the caller never
						// sees this value.
						calFilesErrorEnum = CalFilesErrorEnum.FILE_NONEXIST;
						throw;
					}
					return calFilesErrorEnum;
				}
			}
			catch (VNAArgumentException ex2)
			{
				throw ex2;
			}
			catch (Exception ex3)
			{
				// Any exception other than VNAArgumentException is logged and reported as
				// FILE_NONEXIST instead of propagating.
				MtELWrapper.WriteErrorToEventLog("Error in CalMerge.", ex3);
				calFilesErrorEnum = CalFilesErrorEnum.FILE_NONEXIST;
			}
			return calFilesErrorEnum;
		}
	}
}
