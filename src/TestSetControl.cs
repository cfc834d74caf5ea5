/*
 * Keeps the test-set band settings for one channel in step with a per-band collection and with the
 * two external sources. These settings are the band start and stop frequencies and the RF and LO
 * multiplier and divisor. It also switches the channel between the external-source mode
 * (IsMMWavePanorama) and broadband mode (IsPanorama). Each band setter checks the new value
 * against the external sources' frequency limits unless SkipValidation is set. In its finally
 * block it writes the resulting field back into TestSetAccess[BandId] and raises a change event.
 * While the external-source mode is on, each change also flags the DSP measurement configuration
 * and pushes new frequency limits to the sweep. Mode and band switches also check the active sweep
 * type, the point count and any existing calibration before taking effect.
 */
using System;
using System.Runtime.Serialization;
using VallaLio.Impl.ActionClass;
using VallaLio.Impl.PostProcessing;
using VallaLio.Impl.Sweep;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.PostProcessing;
using ObneTec.Sweep;
using ObneTec.VNAException;

namespace VallaLio.Impl
{
	/// <summary>
	/// Serializable through ISerializable. Only the two mode flags, the band id and the break
	/// frequency are written. The per-band frequencies and equation terms are rebuilt from the
	/// serialized TestSetAccess collection.
	/// </summary>
	[Serializable]
	internal class TestSetControl : ITestSetControl, ISerializable
	{
		/// <summary>
		/// External-source mode flag; false until the IsMMWavePanorama setter or restored state
		/// turns it on.
		/// </summary>
		bool isMMWavePanorama;
		/// <summary>
		/// Broadband mode flag; defaults to true, matching the BROADBAND default of bandId.
		/// </summary>
		bool isPanorama = true;

		/// <summary>
		/// bandStartFreq and bandStopFreq mirror the TestSetAccess entry for bandId; the setters
		/// write them back into that entry.
		/// </summary>
		double bandStartFreq;
		double bandStopFreq;

		/// <summary>
		/// Key into TestSetAccess that selects which stored band entry the fields below are loaded
		/// from and written to.
		/// </summary>
		private TestSetConst.TestSetBand bandId = TestSetConst.TestSetBand.BROADBAND;

		/// <summary>
		/// Multiplier and divisor terms start at 1, so the RF and LO ratios are 1 until a band
		/// entry is loaded.
		/// </summary>
		int rfDiv = 1;

		int rfMult = 1;

		int loDiv = 1;

		int loMult = 1;

		/// <summary>
		/// Default break frequency, reset to the same value in the constructor and in SetToDefault.
		/// </summary>
		double bbBreakFreq = 67000000000;

		/// <summary>
		/// When true, the band setters assign without running ValidateStartStop, ValidateRF or
		/// ValidateLO. It is raised around bulk loads and cleared afterwards.
		/// </summary>
		bool skipValidation = false;

		/// <summary>
		/// Source power levels saved by backupExtSrcPowers before setExtSourcePowers overrides
		/// them; restoreExtSrcPowers writes them back.
		/// </summary>
		float extSrc1Power;

		float extSrc2Power;

		private ChannelEnum chanNum;

		/// <summary>
		/// Gives access to the channel components, the system control and the settings-change
		/// flags; may be null, in which case ChannelComponents returns null.
		/// </summary>
		private IIActionClass actionClass;

		/// <summary>
		/// Collection of per-band entries indexed by TestSetConst.TestSetBand; the single store
		/// that band switches recall from.
		/// </summary>
		private ITestSetCollection testSetAccess;

		/// <summary>
		/// Builds the control for one channel and loads the BROADBAND entry from a fresh
		/// collection.
		/// </summary>
		public TestSetControl(ChannelEnum chanNum, IIActionClass actionClass)
		{
			
			// Must be assigned before the recall below, which reads the band entry from this
			// collection.
			TestSetAccess  = new TestSetCollection();
			this.actionClass = actionClass;
			// Validation is suspended while the band values are loaded; the recall writes fields
			// directly, so no external source is queried here.
			skipValidation = true;
			this.chanNum = chanNum;
			// isMMWavePanorama is still false here, so the SetStartStopFreq call inside the recall
			// does not touch the sweep.
			recallTestSetParamsForInitilization(BandId);
			skipValidation = false;

			bbBreakFreq = 67000000000;
		}

		/// <summary>
		/// Lets callers such as SetAllEqns bypass per-property validation after they have checked a
		/// whole set of values at once.
		/// </summary>
		public bool SkipValidation
		{
			set { skipValidation = value; }
			get { return skipValidation; }
		}

		private IIActionClass ActionClass
		{
			get { return actionClass; }
		}

		/// <summary>
		/// The setter is internal, so only code in this assembly can swap the per-band collection.
		/// </summary>
		public ITestSetCollection TestSetAccess
		{
			get { return testSetAccess; }
			internal set { testSetAccess = value; }
		}

        /// <summary>
        /// Copies one band entry straight into the backing fields, without validation, events or
        /// write-back. Then it pushes frequency limits, which only has an effect when the
        /// external-source mode is on.
        /// </summary>
        private void recallTestSetParamsForInitilization(TestSetConst.TestSetBand band)
        {
            bandStartFreq = TestSetAccess[band].BandStartFreq;
            bandStopFreq = TestSetAccess[band].BandStopFreq;
            rfDiv = TestSetAccess[band].RFDiv;
            loDiv = TestSetAccess[band].LODiv;
            rfMult = TestSetAccess[band].RFMult;
            loMult = TestSetAccess[band].LOMult;
            // No-op unless the action class is set and IsMMWavePanorama is true.
            SetStartStopFreq();
        }


		/// <summary>
		/// Loads a band entry through the public setters, so each changed value raises its change
		/// event and is written back into TestSetAccess[BandId]. bandId must already hold the
		/// target band, or the write-backs land in the wrong entry.
		/// </summary>
		private void recallTestSetParams(TestSetConst.TestSetBand band, bool skipValidation)
		{
			SkipValidation = skipValidation;
			// Each setter only acts when the value differs from the current field, so unchanged
			// values raise no event and skip the sweep update.
			BandStartFreq = TestSetAccess[band].BandStartFreq;
			BandStopFreq = TestSetAccess[band].BandStopFreq;
			
			RFDiv = TestSetAccess[band].RFDiv;
			
			LODiv = TestSetAccess[band].LODiv;
			
			RFMult = TestSetAccess[band].RFMult;
			
			LOMult = TestSetAccess[band].LOMult;
			SkipValidation = false;
		}



		/// <summary>
		/// This channel's external-source configuration, indexed by ExtSrcEnum. findMaxPoint reads
		/// each source's IsActive flag from it.
		/// </summary>
		private IExternalSrcChanConfigCollection ChanExtSrc
		{
			get
			{
				return SysCtrl.ChannelCollection[chanNum].ExternalSrcControl;
			}

		}

		private ISystemControl SysCtrl 
		{
			get
			{
				return ChannelComponents.SysControl;
			}

		}

		private ISystemConfiguration SysConfig
		{
			get { return SysCtrl.Configuration; }
		}

		/// <summary>
		/// Single path to the channel components. SysCtrl, SysConfig and ChanExtSrc all reach the
		/// system through it.
		/// </summary>
		private IIApplicationAccessPoint ChannelComponents
		{
			get
			{

				if (actionClass == null)
				{
					return null;
				}
				return ActionClass.ChannelComponents;
			}
		}

		/// <summary>
		/// Returns false only for the NIVNA application when a calibration is on for the active
		/// sweep type and does not overlap the source range. No overlap means the fudged low source
		/// frequency is at or above the cal stop, or the fudged high source frequency is at or
		/// below the cal start. Callers then turn the calibration off; a true result makes them
		/// warn that it may be invalid.
		/// </summary>
		private bool CheckCalInRange()
		{
			bool Segmented = true;
			// For any other application the result stays true, so callers keep the calibration and
			// only warn.
			if (ActionClass.AppName == ApplicationEnum.NIVNA)
			{
				double lowFreqSrc = ((SystemConfiguration)SysCtrl.Configuration).GetLowSrcFreqFudge();
				double highFreqSrc = ((SystemConfiguration)SysCtrl.Configuration).GetHighSrcFreqFudge();
				if (ChannelComponents != null)
				{

					if (ChannelComponents.TrCalibrator.CalStatus== true && ChannelComponents.TrCalibrator.ExistingCal.CalSweepType == ChannelComponents.ApplicationConfiguration.ActiveSweepType)
					{
						// Example: with a fudged low source limit of 10e9 and a cal stopping at
						// 8e9, there is no overlap, so the result is false.
						if (lowFreqSrc >= ChannelComponents.TrCalibrator.ExistingCal.StopFrequency)
						{
							Segmented = false;
						}
						else if (highFreqSrc <= ChannelComponents.TrCalibrator.ExistingCal.StartFrequency)
						{
							Segmented = false;
						}
					}
				}
			}
			return Segmented;
		}

		/// <summary>
		/// Same overlap test as the overload above, but against a caller-supplied range such as the
		/// band start and stop.
		/// </summary>
		private bool CheckCalInRange(double minFreq, double maxFreq)
		{
			bool Segmented = true;
			if (ActionClass.AppName == ApplicationEnum.NIVNA)
			{
				if (ChannelComponents != null)
				{
					if (ChannelComponents.TrCalibrator.CalStatus == true && ChannelComponents.TrCalibrator.ExistingCal.CalSweepType == ChannelComponents.ApplicationConfiguration.ActiveSweepType)
					{
						if (minFreq >= ChannelComponents.TrCalibrator.ExistingCal.StopFrequency)
						{
							Segmented = false;
						}
						else if (maxFreq <= ChannelComponents.TrCalibrator.ExistingCal.StartFrequency)
						{
							Segmented = false;
						}
					}
				}
			}
			return Segmented;
		}

		/// <summary>
		/// Highest frequency the sweep may use: BandStopFreq, lowered to the existing calibration's
		/// stop frequency when a NIVNA calibration matches the active sweep type.
		/// </summary>
		public double GetMaxfreqAllowed()
		{
			double maxFreqSrc = SysConfig.HighSrcFreq;
			// FindMaxFreq returns BandStopFreq, so the starting value is the band stop.
			maxFreqSrc = FindMaxFreq(maxFreqSrc);

			if (ActionClass.AppName == ApplicationEnum.NIVNA)
			{
				// Example: band stop 110e9 with a matching cal stopping at 70e9 gives 70e9; a cal
				// stopping at 120e9 leaves 110e9.
				if (ChannelComponents.TrCalibrator.CalStatus== true && ChannelComponents.TrCalibrator.ExistingCal.CalSweepType == ChannelComponents.ApplicationConfiguration.ActiveSweepType)
				{
					if (ChannelComponents.TrCalibrator.ExistingCal.StopFrequency < maxFreqSrc)
					{
						maxFreqSrc = ChannelComponents.TrCalibrator.ExistingCal.StopFrequency;
					}
				}
			}
			return maxFreqSrc;
		}

        /// <summary>
        /// Returns the band stop frequency; the argument does not affect the result.
        /// </summary>
        private double FindMaxFreq(double freq)
        {
            return BandStopFreq;

        }

		/// <summary>
		/// Lowest frequency the sweep may use. FindMinFreq chooses a panorama or band-based start,
		/// which is then raised to the calibration's start frequency when a NIVNA calibration
		/// matches the active sweep type.
		/// </summary>
		public double GetMinFreqAllowed()
		{
			// This fudged low source limit is replaced inside FindMinFreq in both branches.
			double minFreqSrc = ((SystemConfiguration)SysConfig).GetLowSrcFreqFudge();

			minFreqSrc = FindMinFreq(minFreqSrc);

			if (ActionClass.AppName == ApplicationEnum.NIVNA)
			{
				if (ChannelComponents.TrCalibrator.CalStatus== true && ChannelComponents.TrCalibrator.ExistingCal.CalSweepType == ChannelComponents.ApplicationConfiguration.ActiveSweepType)
				{
					if (ChannelComponents.TrCalibrator.ExistingCal.StartFrequency > minFreqSrc)
					{
						minFreqSrc = ChannelComponents.TrCalibrator.ExistingCal.StartFrequency;
					}
				}
			}
			return minFreqSrc;
		}

		private double FindMinFreq(double freq)
		{
		    // In broadband mode the floor is the system's low source frequency, pulled lower when
		    // an external-ports test set reaches lower. Otherwise the floor is the band start.
		    if (IsPanorama)
		    {
		        freq = ((SystemConfiguration) SysConfig).GetLowSrcFreq();
		        // Example: low source 70e6 and an active external test set with LowFreq 10e6 give
		        // 10e6.
		        if (SysConfig.IsExternalPortsTestSetOn && SysConfig.ExtTestSetInfo.LowFreq < freq)
		        {
		            freq = SysConfig.ExtTestSetInfo.LowFreq;
		        }
		    }
		    else
		    {
		        freq = BandStartFreq;
		    }
		    return  freq;
		}

		/// <summary>
		/// Asks the active sweep whether it can run within minFreq to maxFreq. Only the two
		/// segmented sweep types and the linear power sweep are checked; any other sweep type
		/// returns true.
		/// </summary>
		private bool CheckSweepTypeInRange(double minFreq, double maxFreq)
		{
			bool Segmented = true;

			// The casts reach the CheckSweepAllowWithMS helpers on the concrete sweep classes.
			switch (ChannelComponents.ApplicationConfiguration.ActiveSweepType)
			{
				case SweepTypeEnum.Linear_SegmentedByFreq:
					Segmented = ((SegmentedSweepBase)ChannelComponents.LinearSegmentedSweep.FreqBased).CheckSweepAllowWithMS(minFreq, maxFreq);
					break;
				case SweepTypeEnum.Linear_SegmentedByIndex:
					Segmented = ((SegmentedSweepBase)ChannelComponents.LinearSegmentedSweep.IndexBased).CheckSweepAllowWithMS(minFreq, maxFreq);
					break;
				case SweepTypeEnum.Linear_Power:
					Segmented = ((LinearPowerSweep)ChannelComponents.LinearPowerSweep).CheckSweepAllowWithMS(minFreq, maxFreq);
					break;
			}
			return Segmented;
		}

		/// <summary>
		/// External-source mode. Setting it validates the two external sources and the sweep before
		/// the flag changes; the getter returns the stored flag.
		/// </summary>
		public bool IsMMWavePanorama
		{
			get
			{
				return isMMWavePanorama;
			}
			internal set
			{
				try
				{
					// Runs when the value changes, and also during a system recall so restored
					// settings are re-applied to the hardware.
					if (isMMWavePanorama != value || ((SystemControl)SysCtrl).InRecallState)
					{
					    // Turning the mode on outside initialization performs the full validation.
					    // Turning it off, or any change during initialization, takes the else
					    // branch.
					    if (value && !SysCtrl.InitializationPhase)
					    {
					        // Models other than A2090 leave broadband mode first. This goes
					        // through the IsPanorama setter and raises AppTypeChangeEvent.
					        if (IsPanorama && SysConfig.ModelType != Model.A2090)
					            IsPanorama = false;

					        // Refreshes the external sources' state so the IsOn checks below use
					        // current values.
					        SysCtrl.ExternalSrcs.QueryExtSrc1and2(false);

					        // Both the RF and the LO source must be on; otherwise the flag is
					        // forced to false and an error is raised.
					        if (SysCtrl.ExternalSrcs[ExtSrcEnum.RF].IsOn && SysCtrl.ExternalSrcs[ExtSrcEnum.LO].IsOn)
					        {
					            string error = "";
					            // Both equations are checked against the current band. error
					            // collects the message of the first failure, because && stops at
					            // the first false.
					            if (ValidateRF(BandStartFreq, BandStopFreq, RFMult, RFDiv, ref error) &&
					                ValidateLO(BandStartFreq, BandStopFreq, LOMult, LODiv, ref error))
					            {
					                // In broadband mode the break frequency must also lie within
					                // the fudged source limits before source powers are changed.
					                if (IsPanorama)
					                {
					                    // The source powers are changed only after this check
					                    // passes.
					                    if (valideBBBreakFreq(BBBreakFreq, ref error))
					                    {
					                        // Saves the current source powers, then sets fixed
					                        // levels for this mode.
					                        setExtSourcePowers();

					                        bool swpTypeAllow = true;
					                        double minFreq = GetMinFreqAllowed();
					                        double maxFreq = GetMaxfreqAllowed();
					                        // The sweep must fit the allowed range and the point
					                        // count must fit the source limits. ValidateNumPoints
					                        // throws instead of returning false.
					                        swpTypeAllow = CheckSweepTypeInRange(minFreq, maxFreq);
					                        if (swpTypeAllow)
					                            swpTypeAllow = ValidateNumPoints();
					                        // The flag turns on only when both checks pass; a
					                        // disallowed sweep type leaves the mode off without an
					                        // exception.
					                        isMMWavePanorama = swpTypeAllow;

					                        // Marks both sources active on the active channel so
					                        // later point-count and sweep logic treats them as in
					                        // use.
					                        if (isMMWavePanorama)
					                        {
					                            if (
					                                !SysCtrl.ChannelCollection.ActiveChannel.ExternalSrcControl[
					                                    ExtSrcEnum.RF].IsActive)
					                                SysCtrl.ChannelCollection.ActiveChannel.ExternalSrcControl[ExtSrcEnum.RF].IsActive
					                                    = true;
					                            if (
					                                !SysCtrl.ChannelCollection.ActiveChannel.ExternalSrcControl[
					                                    ExtSrcEnum.LO].IsActive)
					                                SysCtrl.ChannelCollection.ActiveChannel.ExternalSrcControl[ExtSrcEnum.LO].IsActive
					                                    = true;
					                        }

					                    }
					                    else
					                    {
					                        ChannelComponents.InformClientOfDisplayMessage(chanNum, error,
					                            DisplayInfoType.Error);
					                        throw new VNAArgumentException(ExceptionEnum.VNArgumentInputNotAllowed, error,
					                            "Not allowed");
					                    }
					                }
					                else
					                {
					                    // Band mode first checks the sweep against the band range
					                    // alone and reconciles the calibration with that range.
					                    bool swpTypeAllow = true;

					                    double minFreq = 0;

					                    double maxFreq = 0;

					                    minFreq = BandStartFreq;
					                    maxFreq = BandStopFreq;
					                    swpTypeAllow = CheckSweepTypeInRange(minFreq, maxFreq);

					                    // An overlapping calibration is kept with a warning; a
					                    // calibration outside the range is switched off.
					                    if (swpTypeAllow && ChannelComponents.TrCalibrator.CalStatus)
					                    {
					                        bool rangeOk = CheckCalInRange(minFreq, maxFreq);

					                        if (rangeOk)
					                        {
					                            ChannelComponents.InformClientOfDisplayMessage(chanNum,
					                                "Calibration may be invalid.", DisplayInfoType.Warning);
					                            ((RFCalibrator)ChannelComponents.TrCalibrator).SetCalCorrectedStatus();
					                        }
					                        else
					                        {
					                            ChannelComponents.TrCalibrator.CalStatus = false;
					                            ChannelComponents.InformClientOfDisplayMessage(chanNum,
					                                "Calibration is turned off due to range change.",
					                                DisplayInfoType.Info);
					                        }
					                    }

					                    // Unlike the broadband branch, powers are set and sources
					                    // activated before the final sweep check decides the flag.
					                    setExtSourcePowers();

					                    if (!SysCtrl.ChannelCollection.ActiveChannel.ExternalSrcControl[ExtSrcEnum.RF].IsActive)
					                        SysCtrl.ChannelCollection.ActiveChannel.ExternalSrcControl[ExtSrcEnum.RF].IsActive = true;
					                    if (!SysCtrl.ChannelCollection.ActiveChannel.ExternalSrcControl[ExtSrcEnum.LO].IsActive)
					                        SysCtrl.ChannelCollection.ActiveChannel.ExternalSrcControl[ExtSrcEnum.LO].IsActive = true;

					                    // The second check uses the union of the allowed limits
					                    // and the band range. Example: allowed 70e6 to 67e9 with
					                    // band 50e9 to 75e9 gives 50e6... rather, 70e6 to 75e9.
					                    swpTypeAllow = true;

					                    minFreq = GetMinFreqAllowed();
					                    if (BandStartFreq < minFreq)
					                        minFreq = BandStartFreq;

					                    maxFreq = GetMaxfreqAllowed();
					                    if (BandStopFreq > maxFreq)
					                        maxFreq = BandStopFreq;

					                    if (swpTypeAllow)
					                        swpTypeAllow = CheckSweepTypeInRange(minFreq, maxFreq);

					                    if (swpTypeAllow)
					                        swpTypeAllow = ValidateNumPoints();

					                    // A failed sweep or point check leaves the mode off, but
					                    // the source powers and active flags set above stay as
					                    // they are.
					                    isMMWavePanorama = swpTypeAllow;

					                }
					            }
					            else
					            {
					                ChannelComponents.InformClientOfDisplayMessage(chanNum,
					                    "RF/LO frequency exceeds the max/min of the external sources.",
					                    DisplayInfoType.Error);
					                throw new VNAArgumentException(ExceptionEnum.VNArgumentInputNotAllowed,
					                    "RF/LO frequency exceeds the max/min of the external sources.", "Not allowed");
					            }
					        }
					        else
					        {
					            isMMWavePanorama = false;

					            ChannelComponents.InformClientOfDisplayMessage(chanNum,
					                "External source 1 and/or source 2 not detected", DisplayInfoType.Error);

					            throw new VNAArgumentException(ExceptionEnum.VNArgumentInputNotAllowed,
					                "External source 1 and/or source 2 not detected", "Not allowed");
					        }
					    }
					    else
					    {
					        // When the mode is turned off and the current calibration was taken
					        // with this setup applied, the calibration is reconciled with the
					        // source range.
					        if (ChannelComponents.TrCalibrator.CalStatus && ChannelComponents.TrCalibrator.ExistingCal.BBWaveSetup.ApplyInCal)
					        {
					            bool rangeOk = CheckCalInRange();

					            if (rangeOk)
					            {
					                ChannelComponents.InformClientOfDisplayMessage(chanNum, "Calibration may be invalid.", DisplayInfoType.Warning);
					                ((RFCalibrator)ChannelComponents.TrCalibrator).SetCalCorrectedStatus();
					            }
					            else
					            {
					                ChannelComponents.TrCalibrator.CalStatus = false;
					                ChannelComponents.InformClientOfDisplayMessage(chanNum, "Calibration is turned off due to range change.", DisplayInfoType.Info);
					            }
					        }

					        // The requested value is stored directly on this path, with no source
					        // or sweep validation.
					        isMMWavePanorama = value;
						   
						    // Source powers are restored only when turning off and both sources
						    // are on. The restore uses the levels saved by the last
						    // setExtSourcePowers call.
						    if (!value && (SysCtrl.ExternalSrcs != null) &&
						        (SysCtrl.ExternalSrcs[ExtSrcEnum.RF].IsOn == true) &&
						        SysCtrl.ExternalSrcs[ExtSrcEnum.LO].IsOn == true)
						    {
						        restoreExtSrcPowers();
						    }

					    }

					    // Pushes the new limits to the sweep whenever the mode ends up on,
					    // including on the recall path.
					    if (isMMWavePanorama)
					    {
					        SetStartStopFreqOfMode();
					    }

					}
				}
				catch (VNAArgumentException inv)
				{
					throw inv;
				}
				catch (Exception e)
				{
					throw e;
				}
				finally
				{
                    // Raised on success and on failure, so listeners always receive the resulting
                    // flag value.
                    if (BBMMWaveModeChangedEvent != null)
                    {
                        BBMMWaveModeChangedEvent(this, new ThreeParamEventArgs<bool>(isMMWavePanorama, chanNum, ActionClass.AppName));

                    }

				}
			}
		}

		/// <summary>
		/// Broadband mode. Turning it on forces the BROADBAND band and resets the break frequency
		/// to the band start. Off, the band's own start and stop limit the sweep.
		/// </summary>
		public bool IsPanorama
		{
			get
			{
				return isPanorama;
			}
			set
			{
			    string errStr = "";

			    // Previous value, restored by the catch block when the external-source mode is on.
			    bool tmp = isPanorama;

				try
				{
				    // These steps run before the change and model checks below, so they take
				    // effect even when the value is unchanged or the model is rejected.
				    if (value)
				    {
				        // errStr is set before each step so the catch block can show which step
				        // threw.
				        errStr = "Module exceeds external source operation limit.";

				        BandId = TestSetConst.TestSetBand.BROADBAND;

				        errStr = "Break frequency exceeds system limit.";

				        // Goes through the validating setter; the band start must lie within the
				        // fudged source limits.
				        BBBreakFreq = BandStartFreq;
				    }

					if (isPanorama != value)
					{
					    // Only the A2090 model accepts broadband mode.
					    if (value && (SysConfig.ModelType != Model.A2090))
					    {
					        throw new VNAArgumentException(
					            ExceptionEnum.VNArgumentInputNotAllowed, 
                                    "Broadband mode is not allowed in this model.", "Not allowed");
					    }
						

						// With the external-source mode on, the flag is set to whatever the sweep
						// check allows. Switching on lands on true only if the sweep fits
						// GetMin/GetMaxFreqAllowed. Switching off falls back to true when the
						// sweep does not fit the band range.
						if (IsMMWavePanorama)
						{
							double minFreq = 0;

							double maxFreq = 0;

							// minFreq and maxFreq stay in scope for the calibration check that
							// follows.
							if (value)
							{
								bool swpTypeAllow = true;

								minFreq = GetMinFreqAllowed();
								maxFreq = GetMaxfreqAllowed();
								swpTypeAllow = CheckSweepTypeInRange(minFreq, maxFreq);
								isPanorama = swpTypeAllow;
							}
							else
							{ 
								bool swpTypeAllow = true;

								minFreq = BandStartFreq;
								maxFreq = BandStopFreq;
								swpTypeAllow = CheckSweepTypeInRange(minFreq, maxFreq);

								// A sweep that cannot run inside the narrower band range keeps
								// broadband mode on.
								if (swpTypeAllow == false)
								{
									isPanorama = true;
								}
								else
								{
									isPanorama = false;
								}
							}

							// The calibration is reconciled against the same range the sweep was
							// just checked with.
							if (ChannelComponents.TrCalibrator.CalStatus)
							{
								bool rangeOk = CheckCalInRange(minFreq, maxFreq);

								if (rangeOk)
								{
									ChannelComponents.InformClientOfDisplayMessage(chanNum, "Calibration may be invalid.", DisplayInfoType.Warning);
									((RFCalibrator)ChannelComponents.TrCalibrator).SetCalCorrectedStatus();
								}
								else
								{
									ChannelComponents.TrCalibrator.CalStatus = false;
									ChannelComponents.InformClientOfDisplayMessage(chanNum, "Calibration is turned off due to range change.", DisplayInfoType.Info);
								}
							}
						}
						else
						{
							isPanorama = value;
						}

						// Tests the stored flag after the change, so the sweep and DSP
						// configuration update only while the external-source mode is on.
						if (IsMMWavePanorama)
						{
							this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPChannelMeasConfig);
							this.ActionClass.SettingChanges();

							SetStartStopFreqOfMode();
						}
					}
				}
				catch (VNAArgumentException vae)
				{
				    // With the external-source mode off, the requested value is kept with a
				    // warning and the break frequency is reset to the band start. With it on, the
				    // previous value is restored and an error is shown. Both paths rethrow.
				    if (!IsMMWavePanorama)
				    {
				        isPanorama = value;
				        bbBreakFreq = BandStartFreq;
				        ChannelComponents.InformClientOfDisplayMessage(errStr, DisplayInfoType.Warning);
				    }
				    else
				    {
				        ChannelComponents.InformClientOfDisplayMessage(errStr, DisplayInfoType.Error);
				        isPanorama = tmp;
				    }

				    throw vae;
				}
			    finally
			    {
			        // Raised in every outcome with the final flag value.
			        if (AppTypeChangeEvent != null)
			        {
                        AppTypeChangeEvent(this, new ThreeParamEventArgs<bool>(isPanorama, chanNum, ActionClass.AppName));

			        }

			    }
			}
		}

		/// <summary>
		/// Selects a band entry from TestSetAccess and loads its values through the setters.
		/// </summary>
		public TestSetConst.TestSetBand BandId
		{
			get
			{
				return bandId;
			}
			set
			{
				try
				{
					if (bandId != value)
					{
						string error = "";

						// The target entry's own frequencies and ratios are validated before any
						// field changes.
						ITestSet testSetTmp = TestSetAccess[value];

						// Example: a target band 50e9 to 75e9 with RF ratio 1/4 maps to 12.5e9 to
						// 18.75e9. ValidateRF then compares that range with the source limits.
						if (ValidateRF(testSetTmp.BandStartFreq, testSetTmp.BandStopFreq, testSetTmp.RFMult, testSetTmp.RFDiv, ref error) &&
							ValidateLO(testSetTmp.BandStartFreq, testSetTmp.BandStopFreq, testSetTmp.LOMult, testSetTmp.LODiv, ref error))
						{
							// With the external-source mode on, the sweep is checked against a
							// range widened to cover both the allowed limits and the current
							// band's start and stop.
							if (IsMMWavePanorama)
							{
								bool swpTypeAllow = true;

								// BandStartFreq and BandStopFreq here still hold the current
								// band's values, since bandId has not changed yet.
								double minFreq = GetMinFreqAllowed();
								if (BandStartFreq < minFreq)
									minFreq = BandStartFreq;

								double maxFreq = GetMaxfreqAllowed();
								if (BandStopFreq > maxFreq)
									maxFreq = BandStopFreq;

								swpTypeAllow = CheckSweepTypeInRange(minFreq, maxFreq);

								// If the sweep type does not fit, the band stays unchanged and no
								// exception is raised; BandIdChangeEvent still fires with the old
								// id.
								if (swpTypeAllow)
								{
									if (ChannelComponents.TrCalibrator.CalStatus)
									{
										bool rangeOk = CheckCalInRange();

										if (rangeOk)
										{
											ChannelComponents.InformClientOfDisplayMessage(chanNum, "Calibration may be invalid.", DisplayInfoType.Warning);
											((RFCalibrator)ChannelComponents.TrCalibrator).SetCalCorrectedStatus();
										}
										else
										{
											ChannelComponents.TrCalibrator.CalStatus = false;
											ChannelComponents.InformClientOfDisplayMessage(chanNum, "Calibration is turned off due to range change.", DisplayInfoType.Info);
										}

										swpTypeAllow = true;
									}

									if (swpTypeAllow)
									{
										// bandId is assigned before the recall so the setters'
										// write-backs go into the new band's entry. The limits are
										// then pushed to the sweep.
										bandId = value;
										recallTestSetParams(bandId, true);
										SetStartStopFreqOfMode();
									}
									else
									{
										throw new VNAArgumentException(ExceptionEnum.VNAPropertyValueOutOfRange, "Module exceeds limit of sweep or calibration.", "Genrange");
									}
								}
							}
							else
							{
								// With the external-source mode off, the band switches without any
								// sweep or calibration check.
								bandId = value;
								recallTestSetParams(bandId, true);
							}
						}
						else
						{
							// On an equation failure, the external-source mode keeps the old band.
							// Otherwise the band switches anyway with a warning. Both cases throw.
							if (IsMMWavePanorama)
							{
								ChannelComponents.InformClientOfDisplayMessage("Module exceeds external source operation limit.", DisplayInfoType.Error);
							}
							else
							{
								bandId = value;
								recallTestSetParams(bandId, true);
								ChannelComponents.InformClientOfDisplayMessage("Module exceeds external source operation limit.", DisplayInfoType.Warning);
							}
							throw new VNAArgumentException(ExceptionEnum.VNAPropertyValueOutOfRange, "Module exceeds external source operation limit.", "Genrange");
						}
					}
				}
				catch (VNAArgumentException nv)
				{
					throw nv;
				}
				finally
				{
					// Always raised, even after an exception, with the band id in effect.
					if (BandIdChangeEvent != null)
					{
						BandIdChangeEvent(this, new ThreeParamEventArgs<TestSetConst.TestSetBand>(bandId, chanNum, ActionClass.AppName));
					}
				}


			}
		}

		/// <summary>
		/// Band start frequency. It is validated against the current stop frequency and both
		/// equations. In broadband mode it also sets the break frequency.
		/// </summary>
		public double BandStartFreq
		{
			get
			{
				return bandStartFreq;
			}
			set
			{
				try
				{
					if (bandStartFreq != value)
					{
						// SkipValidation bypasses the equation checks, but in broadband mode the
						// break frequency still follows the new start through its own setter.
						if (!skipValidation)
						{
							string error = "";

							if (ValidateStartStop(value, BandStopFreq, ref error) &&
								ValidateRF(value, BandStopFreq, RFMult, RFDiv, ref error) &&
								ValidateLO(value, BandStopFreq, LOMult, LODiv, ref error))
							{
                                // The break frequency is validated separately so an out-of-limit
                                // start is rejected before any field changes.
                                if (IsPanorama)
                                {
                                    if (valideBBBreakFreq(value, ref error))
                                    {
                                        BBBreakFreq = value;
                                    }
                                    else
                                    {
                                        throw new VNAArgumentException(ExceptionEnum.VNAPropertyValueOutOfRange, error, "Genrange");
                                    }
                                }
                                

								bandStartFreq = value;
							}
							else
							{
								throw new VNAArgumentException(ExceptionEnum.VNAPropertyValueOutOfRange, error, "Genrange");
							}
						}
						else
						{
                            // BBBreakFreq's setter also checks skipValidation, so during bulk
                            // loads it assigns without validation.
                            if (IsPanorama)
                            {
                                BBBreakFreq = value;
                            }
							bandStartFreq = value;
						}

						// Only in external-source mode does a frequency change reach the sweep
						// limits and the DSP configuration.
						if (IsMMWavePanorama)
						{
							SetStartStopFreq();
							this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPChannelMeasConfig);
							this.ActionClass.SettingChanges();
						}
					}
				}
				catch (VNAArgumentException nv)
				{
					throw nv;

				}
				finally
				{
					// Runs even when validation throws, writing back the unchanged field so the
					// stored entry matches the control.
					TestSetAccess[BandId].BandStartFreq = bandStartFreq;
					if (BandStartFreqChangeEvent != null)
					{
						BandStartFreqChangeEvent(this, new ThreeParamEventArgs<double>(bandStartFreq, chanNum, ActionClass.AppName));
					}
				}
			}
		}

		/// <summary>
		/// Band stop frequency; validated like the start against the current start and both
		/// equations, but it never touches the break frequency.
		/// </summary>
		public double BandStopFreq
		{
			get
			{
				return bandStopFreq;
			}
			set
			{
				try
				{
					if (bandStopFreq != value)
					{
						if (!skipValidation)
						{
							string error = "";

							// ValidateStartStop is strict, so a stop equal to the current start is
							// rejected.
							if (ValidateStartStop(BandStartFreq,value, ref error) &&
								ValidateRF(BandStartFreq, value, RFMult, RFDiv, ref error) &&
								ValidateLO(BandStartFreq, value, LOMult, LODiv, ref error))
							{
								bandStopFreq = value;
							}
							else
							{
								throw new VNAArgumentException(ExceptionEnum.VNAPropertyValueOutOfRange, error, "Genrange");
							}
						}
						else
						{
							bandStopFreq = value;
						}

						if (IsMMWavePanorama)
						{
							SetStartStopFreq();
							this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPChannelMeasConfig);
							this.ActionClass.SettingChanges();
						}
					}
				}
				catch (VNAArgumentException nv)
				{
					throw nv;
				}
				finally
				{
					// Always written back and announced, as in BandStartFreq.
					TestSetAccess[BandId].BandStopFreq = bandStopFreq;
					if (BandStopFreqChangeEvent != null)
					{
						BandStopFreqChangeEvent(this, new ThreeParamEventArgs<double>(bandStopFreq, chanNum, ActionClass.AppName));
					}

				}
			}
		}

		/// <summary>
		/// RF divisor; a divisor of zero is rejected when validating because ValidateRF divides the
		/// multiplier by it.
		/// </summary>
		public int RFDiv
		{
			get
			{
				return rfDiv;
			}
			set
			{
				try
				{
					if (rfDiv != value)
					{
						if (!skipValidation)
						{
							// The zero check only runs with validation on; SkipValidation lets any
							// value through.
							if (value != 0)
							{
								string error = "";
								bool flag;
								flag = ValidateRF(BandStartFreq, BandStopFreq, RFMult, value, ref error);

								if (flag)
								{
									rfDiv = value;
								}
								else
								{
									throw new VNAArgumentException(ExceptionEnum.VNAPropertyValueOutOfRange, error,  "Genrange");
								}

							}
							else
							{
								throw new VNAArgumentException(ExceptionEnum.VNArgumentInputNotAllowed, "Divisor cannot be 0.", "Notallowed");
							}
						}
						else
						{
							rfDiv = value;
						}
						
						if (IsMMWavePanorama)
						{
							this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPChannelMeasConfig);
							this.ActionClass.SettingChanges();
						}
					}
				}
				catch (VNAArgumentException nv)
				{
					throw nv;

				}
				finally
				{
					// The write-back and event follow the same pattern for all four equation
					// terms.
					TestSetAccess[BandId].RFDiv = rfDiv;

					if (RFDivChangeEvent != null)
					{
						RFDivChangeEvent(this, new ThreeParamEventArgs<int>(rfDiv, chanNum, ActionClass.AppName));
					}

				}
			}
		}

		/// <summary>
		/// LO divisor; zero is refused like the RF divisor, and the remaining checks go through
		/// ValidateLO.
		/// </summary>
		public int LODiv
		{
			get
			{
				return loDiv;
			}
			set
			{

				try
				{
					if (loDiv != value)
					{
						if (!skipValidation)
						{
							if (value != 0)
							{
								string error = "";

								if (ValidateLO(BandStartFreq, BandStopFreq, LOMult, value, ref error))
								{
									loDiv = value;
								}
								else
								{
									throw new VNAArgumentException(ExceptionEnum.VNAPropertyValueOutOfRange, error,  "Genrange");
								}

							}
							else
							{
								throw new VNAArgumentException(ExceptionEnum.VNArgumentInputNotAllowed, "Divisor cannot be 0.", "Notallowed");
							}
						}
						else
						{
							loDiv = value;
						}
						
						if (IsMMWavePanorama)
						{
							this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPChannelMeasConfig);
							this.ActionClass.SettingChanges();
						}
					}
				}
				catch (VNAArgumentException nv)
				{
					throw nv;
				}
				finally
				{
					TestSetAccess[BandId].LODiv = loDiv;

					if (LODivChangeEvent != null)
					{
						LODivChangeEvent(this, new ThreeParamEventArgs<int>(loDiv, chanNum, ActionClass.AppName));
					}

				}
			}
		}

		/// <summary>
		/// RF multiplier; validated only through ValidateRF, with no zero check.
		/// </summary>
		public int RFMult
		{
			get
			{
				return rfMult;
			}
			set
			{
				try
				{
					if (rfMult != value)
					{
						if (!skipValidation)
						{
							string error = "";

							if (ValidateRF(BandStartFreq, BandStopFreq, value, RFDiv, ref error))
							{
								rfMult = value;
							}
							else
							{
								throw new VNAArgumentException(ExceptionEnum.VNAPropertyValueOutOfRange, error, "Genrange");
							}
						}
						else
						{
							rfMult = value;
						}

						if (IsMMWavePanorama)
						{
							this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPChannelMeasConfig);
							this.ActionClass.SettingChanges();
						}
					}
				}
				catch (VNAArgumentException nv)
				{
					throw nv;
				}
				finally
				{
					TestSetAccess[BandId].RFMult = rfMult;

					if (RFMultChangeEvent != null)
					{
						RFMultChangeEvent(this, new ThreeParamEventArgs<int>(rfMult, chanNum, ActionClass.AppName));
					}

				}
			}
		}

		/// <summary>
		/// LO multiplier; validated only through ValidateLO, with no zero check.
		/// </summary>
		public int LOMult
		{
			get
			{
				return loMult;
			}
			set
			{
				try
				{
					if (loMult != value)
					{
						if (!skipValidation)
						{
							string error = "";
							if (ValidateLO(BandStartFreq, BandStopFreq, value, LODiv, ref error))
							{
								loMult = value;
							}
							else
							{
								throw new VNAArgumentException(ExceptionEnum.VNAPropertyValueOutOfRange, error, "Genrange");
							}
						}
						else
						{
							loMult = value;
						}
						
						if (IsMMWavePanorama)
						{
							this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPChannelMeasConfig);
							this.ActionClass.SettingChanges();
						}
					}
				}
				catch (VNAArgumentException nv)
				{
					throw nv;
				}
				finally
				{ 
					TestSetAccess[BandId].LOMult = loMult;
					if (LOMultChangeEvent != null)
					{
						LOMultChangeEvent(this, new ThreeParamEventArgs<int>(loMult, chanNum, ActionClass.AppName));
					}

				}
			}
		}

        /// <summary>
        /// Break frequency for broadband mode. It must lie within the fudged system source limits
        /// unless SkipValidation is set. Unlike the band setters, it has no change check,
        /// write-back or event.
        /// </summary>
        public double BBBreakFreq
        {

            get
            {
                return bbBreakFreq;
            }
            internal set
            {
                try
                {
                    // NaN fails valideBBBreakFreq because both of its comparisons are negated.
                    if (!skipValidation)
                    {
                        string error = "";
                        if (valideBBBreakFreq(value, ref error))
                        {
                            bbBreakFreq = value;
                        }
                        else
                        {
                            throw new VNAArgumentException(ExceptionEnum.VNAPropertyValueOutOfRange, error, 
                                "Genrange");
                        }
                    }
                    else
                    {
                        bbBreakFreq = value;
                    }
                }

                catch (VNAArgumentException nv)
                {
                    throw nv;
                }

            }
        }

		/// <summary>
		/// Each change event carries the new value, the channel and the application name.
		/// </summary>
		public event EventHandler<ThreeParamEventArgs<double>> BandStartFreqChangeEvent;

		public event EventHandler<ThreeParamEventArgs<double>> BandStopFreqChangeEvent;

		public event EventHandler<ThreeParamEventArgs<int>> RFDivChangeEvent;

		public event EventHandler<ThreeParamEventArgs<int>> LODivChangeEvent;

		public event EventHandler<ThreeParamEventArgs<int>> RFMultChangeEvent;

		public event EventHandler<ThreeParamEventArgs<int>> LOMultChangeEvent;

		public event EventHandler<ThreeParamEventArgs<TestSetConst.TestSetBand>> BandIdChangeEvent;

		/// <summary>
		/// Raised by the IsPanorama setter with the resulting broadband flag.
		/// </summary>
		public event EventHandler<ThreeParamEventArgs<bool>> AppTypeChangeEvent;

        public event EventHandler<ThreeParamEventArgs<bool>> BBMMWaveModeChangedEvent;

		/// <summary>
		/// Validates a complete equation set at once, then applies it with validation suspended.
		/// This allows combinations where one property set alone would fail against the others' old
		/// values.
		/// </summary>
		public void SetAllEqns(double start, double stop, int RFMultiplier, int RFDivisor, int LOMultiplier, int LODivisor)
		{
			try
			{
				string error = "";

				// Example: start 10e9, stop 40e9 with RF 1/2 maps to 5e9 to 20e9. If that fits the
				// source, the LO range is checked next after the offset is removed.
				if (ValidateStartStop(start, stop, ref error) &&
					ValidateRF(start, stop, RFMultiplier, RFDivisor, ref error) &&
					ValidateLO(start, stop, LOMultiplier, LODivisor, ref error))
				{
                    if (IsPanorama)
                    {
                        if (valideBBBreakFreq(start, ref error))
                        {
                            // Multipliers and divisors are applied before the frequencies, so the
                            // frequency setters' sweep update sees the new ratios. Each setter
                            // still raises its own event.
                            SkipValidation = true;
                            RFMult = RFMultiplier;
                            RFDiv = RFDivisor;
                            LOMult = LOMultiplier;
                            LODiv = LODivisor;
                            BandStartFreq = start;
                            BandStopFreq = stop;
                            SkipValidation = false;
                        }
                        else
                        {
                            throw new VNAArgumentException(ExceptionEnum.VNAPropertyValueOutOfRange, error, "Genrange");
                        }
                    }
                    else
                    {
                        SkipValidation = true;
                        RFMult = RFMultiplier;
                        RFDiv = RFDivisor;
                        LOMult = LOMultiplier;
                        LODiv = LODivisor;
                        BandStartFreq = start;
                        BandStopFreq = stop;
                        SkipValidation = false;
                    }
				}
				else
				{
					throw new VNAArgumentException(ExceptionEnum.VNAPropertyValueOutOfRange, error, "Genrange");
				}
			}
			catch (VNAArgumentException nv)
			{
				throw nv;
			}
		}

		/// <summary>
		/// Checks that the band range scaled by RFMultiplier/RFDivisor lies within the LowFreq and
		/// HighFreq of the source at ExtSrcEnum.LO. On failure it appends a message to errorString
		/// and returns false.
		/// </summary>
		public bool ValidateRF(double start, double stop, int RFMultiplier, int RFDivisor, ref string errorString)
		{
			bool flag = true;

			// A zero RFDivisor makes the ratio infinite or NaN, which fails the range test below.
			double lowSrcFreq = SysCtrl.ExternalSrcs[ExtSrcEnum.LO].LowFreq;

			double highSrcFreq = SysCtrl.ExternalSrcs[ExtSrcEnum.LO].HighFreq;


			// The two ratios are only used to build the message: they give the divisor/multiplier
			// range that would fit.
			double multOverDiv = (double)RFMultiplier / (double)RFDivisor;

			double lowExSoWithStart = start / lowSrcFreq;

			double highExSoWithStop = stop / highSrcFreq;

			if (flag == true)
			{
				// Both ends must fit; the low end is inclusive at the source minimum, the high end
				// inclusive at the source maximum.
				if ((multOverDiv * start >= lowSrcFreq) && (multOverDiv * stop <= highSrcFreq))
				{
					flag = true;
				}
				else
				{
					flag = false;
					// Example: start 10e9, stop 40e9, source 2e9 to 20e9 gives ratios 5 and 2, so
					// the message suggests a divisor/multiplier of 2 to 5. Ratio 2 makes 40e9/2 =
					// 20e9 fit the top, and ratio 5 makes 10e9/5 = 2e9 fit the bottom. When the
					// low ratio is not above the high one, no single ratio fits and the other
					// message is used.
					if (lowExSoWithStart > highExSoWithStop)
					{
						errorString += "RF equation out of range. Suitable range for provided frequency: RF Divisor/RF Multiplier (" + highExSoWithStop + "-" + lowExSoWithStart + ")";
					}
					else
					{
						errorString += "RF equation out of range. No suitable RF Multiplier and RF Divisor for provided frequency.";
					}


				}
			}
			return flag;
		}

		/// <summary>
		/// Same check as ValidateRF for the LO equation, against the limits of the source at
		/// ExtSrcEnum.RF. Start and stop are first reduced by a fixed offset of 12350000.
		/// </summary>
		public bool ValidateLO(double start, double stop, int LOMultiplier, int LODivisor, ref string errorString)
		{
			bool flag = true;

			double lowSrcFreq = SysCtrl.ExternalSrcs[ExtSrcEnum.RF].LowFreq;

			double highSrcFreq = SysCtrl.ExternalSrcs[ExtSrcEnum.RF].HighFreq;

			double multOverDiv = (double)LOMultiplier / (double)LODivisor;

			// The offset is applied both to the suggested-ratio bounds and to the range test.
			double lowExSoWithStart = (start - 12350000) / lowSrcFreq;

			double highExSoWithStop = (stop - 12350000) / highSrcFreq;

			if (flag == true)
			{
				// Example: start 20e9 becomes 19.98765e9 before scaling by LOMultiplier/LODivisor.
				if ((multOverDiv * (start - 12350000) >= lowSrcFreq) && (multOverDiv * (stop - 12350000) <= highSrcFreq))
				{
					flag = true;
				}
				else
				{
					flag = false;
					if (lowExSoWithStart > highExSoWithStop)
					{
						errorString += "LO equation out of range. Suitable range for provided frequency: LO Divisor/LO Multiplier (" + highExSoWithStop + "-" + lowExSoWithStart + ")";
					}
					else
					{
						errorString += "LO equation out of range. No suitable LO Multiplier and LO Divisor for provided frequency.";
					}
				}
			}

			return flag;
		}

		/// <summary>
		/// Requires a strictly increasing range; equal values fail and append a message to
		/// errorString.
		/// </summary>
		public bool ValidateStartStop(double start, double stop, ref string errorString)
		{
			bool flag = true;

			if (start < stop)
			{
				flag = true;
			}
			else
			{
				flag = false;
				errorString += "Start must be less than stop.";
			}

			return flag;
		}

		/// <summary>
		/// Accepts a break frequency within the fudged low and high source frequencies, both ends
		/// inclusive; otherwise appends a message to errorString.
		/// </summary>
		private bool valideBBBreakFreq(double breakFreq, ref string errorString)
		{
			bool flag = true;

            // Written as negated comparisons so a NaN value fails both and is rejected.
            if (!(breakFreq >= ((SystemConfiguration)SysConfig).GetLowSrcFreqFudge()) ||
                !(breakFreq <= ((SystemConfiguration)SysConfig).GetHighSrcFreqFudge()))
			{
				flag = false;

				errorString += "Break frequency exceeds system limit.";
			}

			return flag;
		}

		/// <summary>
		/// Only raises the active channel's sweep start; a start already at or above the limit is
		/// left alone.
		/// </summary>
		private void ResetStartFreqIfNeeded(double startFreq)
		{
			if (SysCtrl.ChannelCollection != null)
			{

				double applicationStartFreq = ((IApplication)SysCtrl.ChannelCollection.ActiveChannel.TransmisionReflection).LinearFrequencySweep.Frequency.StartFreq;
				// Example: sweep start 10e6 with limit 70e6 becomes 70e6; a start of 1e9 stays.
				if (applicationStartFreq < startFreq)
				{
					((IApplication)SysCtrl.ChannelCollection.ActiveChannel.TransmisionReflection).LinearFrequencySweep.Frequency.StartFreq = startFreq;
				}
			}		
		}

		/// <summary>
		/// Mirror of ResetStartFreqIfNeeded: only lowers the sweep stop when it lies above the
		/// limit.
		/// </summary>
		private void ResetStopFreqIfNeeded(double stopFreq)
		{
			if (SysCtrl.ChannelCollection != null)
			{
				double applicationStopFreq = ((IApplication)SysCtrl.ChannelCollection.ActiveChannel.TransmisionReflection).LinearFrequencySweep.Frequency.StopFreq;
				if (applicationStopFreq > stopFreq)
				{
					((IApplication)SysCtrl.ChannelCollection.ActiveChannel.TransmisionReflection).LinearFrequencySweep.Frequency.StopFreq = stopFreq;
				}
			}
		}

		/// <summary>
		/// Pushes the mode's frequency limits via AdjustMinMaxFreqs and clamps the active sweep
		/// into them. Used after a band frequency changes while the external-source mode is on.
		/// </summary>
		private void SetStartStopFreq()
		{
			if ((this.ActionClass != null) && IsMMWavePanorama)
			{
					// The broadband limit uses the fudged low source frequency, while the sweep
					// start is clamped to the unfudged one.
					if (IsPanorama)
					{
										
                        this.ActionClass.AdjustMinMaxFreqs(((SystemConfiguration)SysConfig).GetLowSrcFreqFudge(), BandStopFreq);
                        ResetStartFreqIfNeeded(((SystemConfiguration)SysConfig).GetLowSrcFreq());
						ResetStopFreqIfNeeded(BandStopFreq);
					}
					else
					{						
						this.ActionClass.AdjustMinMaxFreqs(BandStartFreq, BandStopFreq);
						ResetStartFreqIfNeeded(BandStartFreq);
						ResetStopFreqIfNeeded(BandStopFreq);
					}
				
			}
		}

		/// <summary>
		/// Same limits as SetStartStopFreq, applied through AdjustFreqs; used after mode and band
		/// switches.
		/// </summary>
		private void SetStartStopFreqOfMode()
		{
			if ((this.ActionClass != null) && IsMMWavePanorama)
			{
					if (IsPanorama)
					{						
                        this.ActionClass.AdjustFreqs(((SystemConfiguration)SysConfig).GetLowSrcFreqFudge(), BandStopFreq);
                        ResetStartFreqIfNeeded(((SystemConfiguration)SysConfig).GetLowSrcFreq());
						ResetStopFreqIfNeeded(BandStopFreq);
					}
					else
					{
						this.ActionClass.AdjustFreqs(BandStartFreq, BandStopFreq);
						ResetStartFreqIfNeeded(BandStartFreq);
						ResetStopFreqIfNeeded(BandStopFreq);
					}
			}
		}

		/// <summary>
		/// Captures the current RF and LO source powers for restoreExtSrcPowers.
		/// </summary>
		private void backupExtSrcPowers()
		{
			extSrc1Power = SysCtrl.ExternalSrcs[ExtSrcEnum.RF].SrcPowerConfig.Power;
			extSrc2Power = SysCtrl.ExternalSrcs[ExtSrcEnum.LO].SrcPowerConfig.Power;
		}

		/// <summary>
		/// Backs up the current powers, then sets the fixed RF and LO levels.
		/// </summary>
		private void setExtSourcePowers()
		{
			// The backup must come first; otherwise the restore would write back the fixed levels
			// instead of the previous ones.
			backupExtSrcPowers();

			try
			{
				SysCtrl.ExternalSrcs[ExtSrcEnum.RF].SrcPowerConfig.Power = 17;
				SysCtrl.ExternalSrcs[ExtSrcEnum.LO].SrcPowerConfig.Power = 13;
			}
			catch (VNAArgumentException errorString)
			{
			    // Only the not-allowed code becomes the undetected-source error; any other error
			    // code ends here without further action.
			    if (errorString.ErrorCode == ExceptionEnum.VNArgumentInputNotAllowed)
			    {
			        ChannelComponents.InformClientOfDisplayMessage(chanNum, 
                        "External source 1 and/or source 2 not detected", DisplayInfoType.Error);
			        throw new VNAArgumentException(ExceptionEnum.VNArgumentInputNotAllowed, 
                        "External source 1 and/or source 2 not detected", "Not allowed");
			    }
			}
		}

		/// <summary>
		/// Writes back the powers saved by the last backup, with the same error handling as
		/// setExtSourcePowers.
		/// </summary>
		private void restoreExtSrcPowers()
		{
			try
			{
				SysCtrl.ExternalSrcs[ExtSrcEnum.RF].SrcPowerConfig.Power = extSrc1Power;
				SysCtrl.ExternalSrcs[ExtSrcEnum.LO].SrcPowerConfig.Power = extSrc2Power;
			}
			catch (VNAArgumentException errorString)
			{
			    if (errorString.ErrorCode == ExceptionEnum.VNArgumentInputNotAllowed)
			    {
			        ChannelComponents.InformClientOfDisplayMessage(chanNum, 
                        "External source 1 and/or source 2 not detected", DisplayInfoType.Error);
			        throw new VNAArgumentException(ExceptionEnum.VNArgumentInputNotAllowed, 
                        "External source 1 and/or source 2 not detected", "Not allowed");
			    }
			}
		}

        /// <summary>
        /// Deserialization constructor. The action class and channel are not restored, so the
        /// recall at the end makes no sweep changes. Any failure is logged to the event log, not
        /// thrown.
        /// </summary>
        public TestSetControl(SerializationInfo info, StreamingContext context)
        {
            try
            {

                try
                {
                    // A missing or unreadable collection is ignored here. In that case the later
                    // recall fails and is logged by the outer catch.
                    testSetAccess = (ITestSetCollection)info.GetValue("TestSetAccess",
                                                                typeof(ITestSetCollection));
                }

                catch (Exception){}

                // The mode flags are assigned directly, so no validation, source access or events
                // happen while loading.
                isMMWavePanorama = info.GetBoolean("IsMMWavePanorama");
                isPanorama = info.GetBoolean("IsPanorama");
                bandId = (TestSetConst.TestSetBand) 
                    info.GetValue("ModuleID", typeof(TestSetConst.TestSetBand));
                bbBreakFreq = info.GetDouble("BBBreakFreq");  

                // Loads the band frequencies and equation terms from the restored collection entry
                // for bandId.
                recallTestSetParamsForInitilization(bandId);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in deserialize TestSetControl", ex); 
            }

        }

        /// <summary>
        /// Writes the keys read back by the deserialization constructor. The band id is stored
        /// under "ModuleID", and both sides must use the same names.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                try 
                {
                    info.AddValue("TestSetAccess", testSetAccess);
                }
                catch (Exception){}

                info.AddValue("IsMMWavePanorama", isMMWavePanorama);
                info.AddValue("IsPanorama", isPanorama);
                // Only the band id is stored; the per-band values travel inside the TestSetAccess
                // collection.
                info.AddValue("ModuleID", bandId);
                info.AddValue("BBBreakFreq", bbBreakFreq);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in serialize TestSetControl", ex); 
			
            }
 
        }

        /// <summary>
        /// Copies another control's state without validation or events; failures are logged rather
        /// than thrown.
        /// </summary>
        public void InitializeFromClone(ITestSetControl clone)
        {
            try
            {
                ((TestSetCollection)TestSetAccess).InitializeFromClone(clone.TestSetAccess);
                // The collection is copied first, so the recall below reads the clone's band
                // entries.
                isMMWavePanorama = clone.IsMMWavePanorama;
                isPanorama = clone.IsPanorama;
                bandId = clone.BandId;
                recallTestSetParamsForInitilization(bandId);
                // Assigned last so the cloned value is the one kept.
                bbBreakFreq = clone.BBBreakFreq;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in InitializeFromClone(TestSetControl)", ex);                
            }
        }

        /// <summary>
        /// Resets the collection and the modes to defaults, then reloads BROADBAND through the
        /// setters, raising their change events.
        /// </summary>
        internal void SetToDefault()
        {
            ((TestSetCollection)testSetAccess).SetToDefault();
            isMMWavePanorama = false;
            isPanorama = true;
            bandId = TestSetConst.TestSetBand.BROADBAND;
            // isPanorama is already true, so BandStartFreq's setter copies the start into the
            // break frequency here.
            recallTestSetParams(bandId, true);
            // Runs after the recall so the default break frequency replaces the band start copied
            // in by BandStartFreq's setter.
            bbBreakFreq = 67000000000;
        }

        /// <summary>
        /// Returns the mode's frequency limits through the ref arguments: fudged low source
        /// frequency to band stop in broadband mode, band start to band stop otherwise.
        /// </summary>
        private void GetMinMaxFreqAllowed(bool isPan, ref double min, ref double max)
        {
            if (isPan)
            {
                min = ((SystemConfiguration)SysConfig).GetLowSrcFreqFudge();
                max = BandStopFreq;
            }
            else
            {
                min = BandStartFreq;
                max = BandStopFreq;
            }
        }

        /// <summary>
        /// Same as the parameterless SetStartStopFreq, but the mode comes from the argument and
        /// there is no action-class or mode guard.
        /// </summary>
        private void SetStartStopFreq(bool isPan)
        {
            if (isPan)
            {
                ActionClass.AdjustMinMaxFreqs(((SystemConfiguration)SysConfig).GetLowSrcFreqFudge(), BandStopFreq);
                ResetStartFreqIfNeeded(((SystemConfiguration)SysConfig).GetLowSrcFreq());
                ResetStopFreqIfNeeded(BandStopFreq);
            }
            else
            {
                ActionClass.AdjustMinMaxFreqs(BandStartFreq, BandStopFreq);
                ResetStartFreqIfNeeded(BandStartFreq);
                ResetStopFreqIfNeeded(BandStopFreq);
            }
        }

        /// <summary>
        /// Compares the active sweep's point count with GetMaxPointsAllow. It either returns true
        /// or throws with an error message, so callers never see false.
        /// </summary>
        private bool ValidateNumPoints()
        {
            bool flag = true;

            int maxPointsAllow = GetMaxPointsAllow(true);

            int testNumPoints = 0;

            // Without channel components the count stays 0 and the check passes.
            if (ChannelComponents != null)
            {
                SweepTypeEnum currentSwpType = ChannelComponents.ApplicationConfiguration.ActiveSweepType;
                // Sweep types not listed leave the count at 0, so they always pass.
                switch (currentSwpType)
                {
                    case SweepTypeEnum.Linear_SegmentedByFreq:
                        testNumPoints =
                            ((ISegmentedSweep)ChannelComponents.LinearSegmentedSweep.FreqBased).TotalNumPoints;
                        break;
                    case SweepTypeEnum.Linear_SegmentedByIndex:
                        testNumPoints =
                            ((ISegmentedSweep)ChannelComponents.LinearSegmentedSweep.IndexBased).TotalNumPoints;
                        break;
                    case SweepTypeEnum.CATALOG:
                    case SweepTypeEnum.Linear_SpecifyFreq:
                    case SweepTypeEnum.PowerSpectrum:

                        if (ChannelComponents.LinearFrequencySweep.CwMode.IsCwOn)
                        {
                            testNumPoints = ChannelComponents.LinearFrequencySweep.CwMode.NumPoints;
                        }
                        else
                        {
                            testNumPoints =
                                ChannelComponents.LinearFrequencySweep.Frequency.NumPoints;
                        }
                        break;
                    case SweepTypeEnum.Linear_Power:
                        testNumPoints = ChannelComponents.LinearPowerSweep.NumPoints;
                        break;
                }

                // A count equal to the limit is accepted.
                if (testNumPoints > maxPointsAllow)
                {
                    flag = false;
                    ChannelComponents.InformClientOfDisplayMessage(
                        "Number of points exceeds the maximum limit of the external sources.", DisplayInfoType.Error);
                    throw new VNAArgumentException(ExceptionEnum.VNArgumentInputNotAllowed, 
                        "Number of points exceeds the maximum limit of the external sources.", "NotAllowed");
                }
            }

           

            return flag;
        }

        /// <summary>
        /// Point limit for the current setup: a base cap by instrument model, then lowered by the
        /// active external sources and by a matching calibration.
        /// </summary>
        private int GetMaxPointsAllow(bool ignoreBB)
        {
            int maxPointsAlow;
            // Base caps are 3201 for ShockLine, 20001 for ME7838B and 25000 otherwise; a
            // PowerSpectrum sweep replaces any of them with 401.
            if (SysCtrl.NIVNAModel == NIVNAModel.ShockLine)
            {
                maxPointsAlow = 3201;
            }
            else if (SysCtrl.NIVNAModel == NIVNAModel.ME7838B)
            {
                maxPointsAlow = 20001;
            }
            else
            {
                maxPointsAlow = 25000;
            }

            // This override comes before the source and calibration limits, so those can still
            // lower it.
            if (ChannelComponents.ApplicationConfiguration.ActiveSweepType == SweepTypeEnum.PowerSpectrum)
            {
                maxPointsAlow = 401;
            }
           
            // With ignoreBB true the source limits apply regardless of mode; with false they apply
            // only while the external-source mode is on.
            if (ignoreBB)
            {
                maxPointsAlow = findMaxPoint(maxPointsAlow);
            }
            else
            {
                if (IsMMWavePanorama)
                {
                    maxPointsAlow = findMaxPoint(maxPointsAlow);
                }
            }

            // Example: ME7838B gives 20001, an active source capped at 10001 lowers it to 10001,
            // and a matching NIVNA cal with 401 points gives 401.
            if (ChannelComponents.ApplicationConfiguration.AppName == ApplicationEnum.NIVNA)
            {
                if (ChannelComponents.TrCalibrator.CalStatus == true &&
                    ChannelComponents.TrCalibrator.ExistingCal.CalSweepType ==
                    ChannelComponents.ApplicationConfiguration.ActiveSweepType)
                {
                    if (ChannelComponents.TrCalibrator.ExistingCal.CalPoints < maxPointsAlow)
                    {
                        maxPointsAlow = ChannelComponents.TrCalibrator.ExistingCal.CalPoints;
                    }
                }
            }
            return maxPointsAlow;
        }

        /// <summary>
        /// Lowers max to the smallest MaxPtsAllowForSrc among the four external sources. Only
        /// sources that are on at system level and active in this channel's configuration count.
        /// </summary>
        private int findMaxPoint(int max)
        {
            ExtSrcEnum[] srcArray = {ExtSrcEnum.RF, ExtSrcEnum.LO, ExtSrcEnum.Extra1, ExtSrcEnum.Extra2};

            foreach (ExtSrcEnum extSrc in srcArray)
            {
                // A source that is on but not active for this channel does not limit the point
                // count.
                if (SysCtrl.ExternalSrcs[extSrc].IsOn &&
                    ChanExtSrc[extSrc].IsActive)
                {
                    int maxPnts = SysCtrl.ExternalSrcs[extSrc].MaxPtsAllowForSrc;

                    if (maxPnts < max)
                    {
                        max = maxPnts;
                    }
                    
                }
            }
            
            return max;
        }
	}
}
