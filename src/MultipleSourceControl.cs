/*
 * Keeps one channel's ordered list of multiple-source frequency bands, plus a snapshot list
 * (storedBands) taken when define mode starts. Turning the mode on through IsMultipleSourceOn
 * checks the sweep's point count first. It then trims and validates every band's source and
 * receiver equations, checks the overall band span against any applied calibration and the active
 * sweep type, and commits through DoneEditing. DoneEditing pushes the channel's frequency and
 * point limits and sweep action flags into the action class. The on, edit and define flags are
 * shared state read by most members, and changes to them or to the bands raise the events declared
 * at the end. Serialization writes only the working bands, edit mode and invert phase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using VallaLio.Impl.ActionClass;
using ObneTec;
using VallaLio.Impl.Sweep;
using VallaLio.Impl.PostProcessing;
using VallaLio.Impl.Validation;

namespace VallaLio.Impl {
    /// <summary>
    /// ISerializable means only what GetObjectData adds is written, and only what the protected
    /// constructor reads is restored; every other field keeps its default or its initializer after
    /// deserialization.
    /// </summary>
    [Serializable]
    internal class MultipleSourceControl : IIMultipleSourceControl, IMultipleSourceControl, ISerializable
    {

        #region Constructors

        /// <summary>
        /// Starts with a single band covering the configuration's low to high source frequency, not
        /// in edit, define or on state.
        /// </summary>
        public MultipleSourceControl(MTEnum.ChannelEnum chanNum, IIActionClass actionClass) {

            bands = new List<IMultipleSrcBand>();
            storedBands = new List<IMultipleSrcBand>();
            this.chanNum = chanNum;
            this.isInEditMode = false;
            this.actionClass = actionClass;

            // SysConfig is reached through ActionClass.ChannelComponents.SysControl, so
            // actionClass has to be assigned above before this read; a null action class fails
            // here.
            SystemConfiguration sysCfg = (SystemConfiguration)this.SysConfig;
            this.CreateInitialBand(sysCfg.GetLowSrcFreq(), sysCfg.GetHighSrcFreq());

        }

        #endregion

        #region Serialization

        /// <summary>
        /// Finds the first band whose IsValidWhenAdd is false and removes it together with every
        /// band after it, in the working list and then in the snapshot. The band's BandNum is used
        /// as the RemoveRange start index, so it has to equal the band's list position. Example:
        /// five bands where BandNum 2 is invalid gives RemoveRange(2, 3), leaving bands 0 and 1.
        /// </summary>
        private void DeleteInvalidBand() {

            try {

                int deleteBeforeThisBand = 0;
                bool found = false;

                // The lists can be null here when this runs from the deserialization constructor,
                // before any list is assigned.
                if (this.MSBands != null) {

                    foreach (IMultipleSrcBand band in this.MSBands) {

                        if (band.IsValidWhenAdd == false) {

                            deleteBeforeThisBand = band.BandNum;
                            found = true;
                            break;

                        }

                    }

                    if (found) {

                        int cnt = this.MSBands.Count;
                        // Count minus the start index removes everything from the first invalid
                        // band to the end, so valid bands that follow an invalid one are dropped
                        // as well.
                        this.MSBands.RemoveRange(deleteBeforeThisBand, cnt - deleteBeforeThisBand);

                    }


                }

                // The snapshot is trimmed independently; found and the start index are reset so
                // the first list's result does not carry over.
                if (this.storedBands != null) {

                    found = false;
                    deleteBeforeThisBand = 0;

                    foreach (IMultipleSrcBand storedband in this.storedBands) {

                        if (storedband.IsValidWhenAdd == false) {

                            deleteBeforeThisBand = storedband.BandNum;
                            found = true;
                            break;

                        }

                    }

                    if (found) {

                        int cnt = this.storedBands.Count;
                        this.storedBands.RemoveRange(deleteBeforeThisBand, cnt - deleteBeforeThisBand);

                    }

                }

            } catch (Exception pEx) {

                // Failures are logged and swallowed, so callers go on with whatever the lists hold
                // at that point.
                MtELWrapper.WriteErrorToEventLog("Exception caught in DeleteInvalidBand.", pEx);

            }

        }

        /// <summary>
        /// Restores the working bands, edit mode and invert phase. chanNum, actionClass and
        /// storedBands are not restored, so ActionClass must be assigned before anything reads
        /// SysCtrl or SysConfig or raises an event, since those paths read ActionClass. Read
        /// failures are only logged, which can leave bands null.
        /// </summary>
        protected MultipleSourceControl(SerializationInfo info, StreamingContext context) {
            try {

                // Both lists are still null at this point, so the null checks inside leave nothing
                // to trim.
                DeleteInvalidBand();
                this.bands = (List<IMultipleSrcBand>)info.GetValue("Bands", typeof(List<IMultipleSrcBand>));
                this.isInEditMode = info.GetBoolean("EditMode");
                this.invertPhase = info.GetBoolean("InvertPhase");
                // Define mode is never persisted; a restored object always starts outside it.
                this.isInDefineMode = false;

            } catch (Exception ex) {

                MtELWrapper.WriteErrorToEventLog("error in Serialization of MultipleSourceControl.", ex);

            }
        }

        /// <summary>
        /// Writes the three values the deserialization constructor reads back under the same keys.
        /// In define mode with a snapshot present, the snapshot is first copied into the working
        /// list. This uses the same argument order the define-mode setter uses to copy bands into
        /// storedBands.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context) {

            try {

                if (this.IsInDefineMode && this.storedBands != null) {

                    HelperFunctions.CloneMultipleSrcBands(this.storedBands, this.bands, this);


                }

                // The key names here must match those read in the protected constructor, or
                // restoring fails and is only logged there.
                info.AddValue("Bands", this.bands);
                info.AddValue("EditMode", this.isInEditMode);
                info.AddValue("InvertPhase", this.invertPhase);

            } catch (Exception pEx) {

                MtELWrapper.WriteErrorToEventLog("error in GetObjectData of MultipleSourceControl.cs", pEx);

            }

        }

        /// <summary>
        /// Copies invert phase and the band list from another instance and forces define mode off.
        /// invertPhase is written directly, so InvertPhaseChangedEvent is not raised. Unlike most
        /// handlers in this class, it rethrows after logging.
        /// </summary>
        internal void InitializeFromClone(MultipleSourceControl clone) {

            try {

                // Raised before the copy, so the flag is set even if the copy below throws.
                this.TableReInitialize = true;

                this.invertPhase = clone.invertPhase;
                this.isInDefineMode = false;

                HelperFunctions.CloneMultipleSrcBands(clone.MSBands, this.MSBands, this);

            } catch (Exception pEx) {

                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of MultipleSourceControl.cs.", pEx);

                throw pEx;

            }

        }

        /// <summary>
        /// Returns the channel to a single full-range band with multiple source, define mode and
        /// invert phase off, and both internal sources of this channel set to auto. The flags are
        /// written to their fields, so mode-change and invert-phase events are not raised;
        /// ClearAllBands still raises its own edit and band events.
        /// </summary>
        internal void SetToDefault() {

            try {

                this.TableReInitialize = true;

                // The module control bits are cleared on the existing band objects before
                // ClearAllBands drops them from the list.
                for (int index = 0; index < this.NumBands; index++) {

                    this[index].ExtModuleCtrlBitEn = false;
                    this[index].IntModuleCtrlBitEn = false;

                }

                this.ClearAllBands();
                // The snapshot is emptied as well, so a later GetAppropriateBandsListToUse falls
                // back to the working list.
                this.storedBands.Clear();
                this.isInDefineMode = false;
                this.isOn = false;
                this.invertPhase = false;
                var cfgFile = (SystemConfiguration)this.SysConfig;
                this.SysCtrl.ChannelCollection[this.chanNum].InternalSrcControl[MTEnum.IntSrcEnum.Src1].IsAuto = true;
                this.SysCtrl.ChannelCollection[this.chanNum].InternalSrcControl[MTEnum.IntSrcEnum.Src2].IsAuto = true;

            } catch (Exception pEx) {

                MtELWrapper.WriteErrorToEventLog("Exception caught in SetToDefault of MultipleSourceControl.cs.", pEx);

                throw pEx;

            }

        }

        #endregion

        #region Create Initial Band

        /// <summary>
        /// Appends band number 0. Every caller invokes it only on an empty list (new object, after
        /// Clear, or after the last band is deleted), so the number matches its index.
        /// </summary>
        private void CreateInitialBand(double lowFreq, double highFreq) {

            MultipleSrcBand firstBand = new MultipleSrcBand(0, this, lowFreq, highFreq);
            this.MSBands.Add(firstBand);

        }

        #endregion

        #region Frequency Limits

        /// <summary>
        /// The fudged configuration limit, which ValidateAllSrc and CheckCalInRange use as the
        /// source range.
        /// </summary>
        internal double MaxFreq {

            get { return this.SysConfig.HighSrcFreqFudge; }

        }

        internal double MinFreq {

            get { return this.SysConfig.LowSrcFreqFudge; }

        }


        #endregion

        #region Properties

        /// <summary>
        /// Has no default value here; both AddBand overloads call Validate on it, so it must be set
        /// before a band is added.
        /// </summary>
        internal Validator<int> BandNumValidator {

            get { return this.bandNumValidator; }

            set { this.bandNumValidator = value; }

        }

        public IIActionClass ActionClass {

            set { this.actionClass = value; }

            get { return this.actionClass; }

        }

        /// <summary>
        /// Every system lookup in this class goes through this chain, so it requires a non-null
        /// action class.
        /// </summary>
        internal ISystemControl SysCtrl {

            get { return this.ActionClass.ChannelComponents.SysControl; }

        }

        internal ISystemConfiguration SysConfig {

            get { return this.SysCtrl.Configuration; }

        }

        /// <summary>
        /// Unlike SysCtrl, returns null instead of failing when no action class is set. Some
        /// callers test for that null and some do not.
        /// </summary>
        private IIApplicationAccessPoint ChannelComponents {

            get {

                if (this.actionClass == null) {

                    return null;

                }

                return this.ActionClass.ChannelComponents;

            }

        }


        /// <summary>
        /// Exposes the live working list; assigning it replaces the bands every other member reads.
        /// </summary>
        public List<IMultipleSrcBand> MSBands {

            get { return this.bands; }

            set { this.bands = value; }

        }

        public List<IMultipleSrcBand> StoredMSBands {

            get { return this.storedBands; }

            set { this.storedBands = value; }

        }

        /// <summary>
        /// Picks the point ceiling: 3201 for VNA2_0, 20001 for VNA5_0, and 25000 for any other
        /// model. A phase-locked alignment sweep replaces that with 401. In the Network
        /// application, with a calibration on for the same sweep type, the cal's point count lowers
        /// it further. Example: VNA5_0, frequency sweep, cal of 1601 points gives 1601.
        /// </summary>
        private int GetMaxPointsAllow(bool ignoreMS) {

            int max;


            if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.VNA2_0) {
                max = 3201;
            } else if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.VNA5_0) {
                max = 20001;
            } else {
                max = 25000;
            }

            // 401 is below every model limit above, so this always tightens the ceiling.
            if (ChannelComponents.ApplicationConfiguration.ActiveSweepType == MTEnum.SweepTypeEnum.PhaseLockedAlignment) {
                max = 401;
            }

            if (ChannelComponents.ApplicationConfiguration.AppName == MTEnum.ApplicationEnum.Network) {

                if (ChannelComponents.TrCalibrator.CalStatus == true) {


                    if (ChannelComponents.TrCalibrator.ExistingCal.CalSweepType == ChannelComponents.ApplicationConfiguration.ActiveSweepType) {

                        // The calibration can only lower the ceiling, never raise it.
                        if (ChannelComponents.TrCalibrator.ExistingCal.CalPoints < max) {

                            max = ChannelComponents.TrCalibrator.ExistingCal.CalPoints;

                        }

                    }

                }

            }

            return max;

        }

        /// <summary>
        /// Lowers max to the smallest MaxPtsAllowForSrc among external sources 1 to 4 that are on
        /// system-wide and also active on this channel. Example: max 20001 and an active Source2
        /// allowing 10001 gives 10001.
        /// </summary>
        private int findMaxPoint(int max) {

            for (MTEnum.ExtSrcEnum src = MTEnum.ExtSrcEnum.Source1; src <= MTEnum.ExtSrcEnum.Source4; src++) {

                if (this.SysCtrl.ExternalSrcs[src].IsOn) {

                    if (this.ChanExtSrc[src].IsActive) {

                        int tempMax = this.SysCtrl.ExternalSrcs[src].MaxPtsAllowForSrc;

                        if (tempMax < max) {

                            max = tempMax;

                        }

                    }

                }

            }

            return max;

        }

        /// <summary>
        /// Trims invalid bands first, then checks each remaining band's Source1 source and receiver
        /// equations, stopping at the first failure. It returns true for an empty list. The band's
        /// BandNum is passed as a list index, so numbering must match position.
        /// </summary>
        internal bool ValidateAllBands() {

            bool isValidated = true;
            this.DeleteInvalidBand();

            foreach (IMultipleSrcBand membandInfo in this.MSBands) {

                isValidated = this.ValidateAllSrc(membandInfo.BandNum);

                if (!isValidated) {

                    break;
                }


            }

            return isValidated;

        }


        /// <summary>
        /// Turns the mode on from saved state by writing isOn directly. This skips
        /// IsMultipleSourceOn's point-count, calibration and sweep-type checks and its mode-changed
        /// event.
        /// </summary>
        internal bool SetMultipleSrcModeOnInitialization() {

            bool isModeSet = false;
            isModeSet = this.ValidateAllBands();

            if (isModeSet) {

                this.isOn = true;
                // DoneEditing does nothing unless edit mode is on, so it is entered first.
                this.IsInEditMode = true;

                try {

                    DoneEditing(true, false);

                } catch (Exception pEx) {

                    // A failure while committing is only logged; isOn stays true and the method
                    // still reports success.
                    MtELWrapper.WriteErrorToEventLog("Exception caught in SetMultipleSrcModeOnInitialization.", pEx);

                }

            }

            return isModeSet;

        }

        #endregion

        #region External Source Control

        /// <summary>
        /// Applies only in the Network application with a calibration on for the active sweep type.
        /// It fails only when the band span lies entirely outside the cal range, and then posts a
        /// message. Example: with a cal from 1e9 to 5e9, bands 6e9 to 8e9 fail, while 4e9 to 8e9
        /// passes because they overlap.
        /// </summary>
        private bool CheckCalInRange(double minFreq, double maxFreq) {

            bool isMSInRange = true;
            //Only on network
            if (this.ActionClass.AppName == MTEnum.ApplicationEnum.Network) {

                if ((ChannelComponents != null) && (ChannelComponents.TrCalibrator.CalStatus == true)) {

                    if (ChannelComponents.TrCalibrator.ExistingCal.CalSweepType == ChannelComponents.ApplicationConfiguration.ActiveSweepType) {

                        if (minFreq >= ChannelComponents.TrCalibrator.ExistingCal.StopFrequency) {
                            isMSInRange = false;
                            this.ChannelComponents.InformClientOfDisplayMessage(this.chanNum, "Band Range will exceed that of current applied cal, not allowed.", MTEnum.DisplayInfoType.MESSAGE);

                        } else if (maxFreq <= ChannelComponents.TrCalibrator.ExistingCal.StartFrequency) {

                            isMSInRange = false;
                            this.ChannelComponents.InformClientOfDisplayMessage(this.chanNum, "Band Range will exceed that of current applied cal, not allowed.", MTEnum.DisplayInfoType.MESSAGE);

                        }

                    }

                }

            }

            return isMSInRange;

        }

        /// <summary>
        /// Same test as the overload above, but on the configuration's fudged source limits rather
        /// than a band span, and it posts no message. SetMSOff uses it to decide whether a
        /// multiple-source cal can remain on.
        /// </summary>
        private bool CheckCalInRange() {

            bool isMSInRange = true;
            //Only on network
            if (this.ActionClass.AppName == MTEnum.ApplicationEnum.Network) {

                double minFreq = ((SystemConfiguration)this.SysConfig).GetLowSrcFreqFudge();
                double maxFreq = ((SystemConfiguration)this.SysConfig).GetHighSrcFreqFudge(); ;

                if ((ChannelComponents != null) && (ChannelComponents.TrCalibrator.CalStatus == true)) {

                    //Band freq
                    if (ChannelComponents.TrCalibrator.ExistingCal.CalSweepType == ChannelComponents.ApplicationConfiguration.ActiveSweepType) {

                        if (minFreq >= ChannelComponents.TrCalibrator.ExistingCal.StopFrequency) {

                            isMSInRange = false;

                        } else if (maxFreq <= ChannelComponents.TrCalibrator.ExistingCal.StartFrequency) {

                            isMSInRange = false;

                        }

                    }

                }

            }

            return isMSInRange;

        }

        /// <summary>
        /// Lets a segmented or power sweep veto the band span through its own
        /// CheckSweepAllowWithMS; every other sweep type passes.
        /// </summary>
        private bool CheckSweepTypeInRange(double minFreq, double maxFreq) {

            bool valid = true;
            switch (ChannelComponents.ApplicationConfiguration.ActiveSweepType) {

                case MTEnum.SweepTypeEnum.SegmentedByFrequency:

                    valid = ((SegmentedSweepBase)this.ChannelComponents.LinearSegmentedSweep.FreqBased).CheckSweepAllowWithMS(minFreq, maxFreq);
                    break;

                case MTEnum.SweepTypeEnum.SegmentedByIndex:

                    valid = ((SegmentedSweepBase)this.ChannelComponents.LinearSegmentedSweep.IndexBased).CheckSweepAllowWithMS(minFreq, maxFreq);
                    break;

                case MTEnum.SweepTypeEnum.Power:

                    valid = ((LinearPowerSweep)this.ChannelComponents.LinearPowerSweep).CheckSweepAllowWithMS(minFreq, maxFreq);
                    break;

            }

            return valid;

        }

        /// <summary>
        /// Reads the active sweep's point count and fails when it exceeds GetMaxPointsAllow. Sweep
        /// types not listed leave the count at 0, which always passes. Example: VNA2_0 allows 3201,
        /// so a 4001-point frequency sweep fails.
        /// </summary>
        private bool ValidateNumPoints() {

            bool isValid = true;

            int maxPt = GetMaxPointsAllow(true);


            int numPt = 0;

            if (ChannelComponents != null) {

                MTEnum.SweepTypeEnum sweepType = ChannelComponents.ApplicationConfiguration.ActiveSweepType;

                switch (sweepType) {

                    case MTEnum.SweepTypeEnum.SegmentedByFrequency:

                        numPt = this.ChannelComponents.LinearSegmentedSweep.FreqBased.TotalNumPoints;
                        break;

                    case MTEnum.SweepTypeEnum.SegmentedByIndex:

                        numPt = this.ChannelComponents.LinearSegmentedSweep.IndexBased.TotalNumPoints;
                        break;

                    // These three sweep types share the linear frequency sweep, using the CW point
                    // count when CW mode is on.
                    case MTEnum.SweepTypeEnum.Frequency:

                    case MTEnum.SweepTypeEnum.SingleFrequency:

                    case MTEnum.SweepTypeEnum.PhaseLockedAlignment:

                        if (ChannelComponents.LinearFrequencySweep.CwMode.IsCwOn) {

                            numPt = ChannelComponents.LinearFrequencySweep.CwMode.NumPoints;

                        } else {

                            numPt = ChannelComponents.LinearFrequencySweep.Frequency.NumPoints;

                        }

                        break;

                    case MTEnum.SweepTypeEnum.Power:

                        numPt = ChannelComponents.LinearPowerSweep.NumPoints;
                        break;

                }


                if (numPt > maxPt) {
                    isValid = false;
                }

            }

            return isValid;

        }


        /// <summary>
        /// Asks each external source that is active on this channel to refresh its information.
        /// </summary>
        private void QueryActiveExternalSrc() {

            foreach (IExternalSrcChanConfig extSrc in this.ChanExtSrc) {

                if (extSrc.IsActive) {

                    extSrc.SrcInfo.QueryExtSrcInfo();

                }

            }

        }

        /// <summary>
        /// Turning on runs, in order: point count, band trim and validation, calibration overlap
        /// (throws with a message), then the sweep-type check. The sweep-type result becomes isOn
        /// without throwing, and the edit is committed. Turning off goes through SetMSOff and
        /// leaves define mode. Setting the current value changes nothing, but the finally block
        /// still raises MultipleSrcModeChangedEvent, including after a throw.
        /// </summary>
        public bool IsMultipleSourceOn {

            get { return this.isOn; }

            set {

                #region Error Check

                try {

                    if (this.isOn != value) {

                        if (value) {

                            #region Turn On

                            try {

                                bool isValidate = true;

                                isValidate = this.ValidateNumPoints();


                                if (isValidate) {

                                    isValidate = this.ValidateAllBands();

                                    if (isValidate) {

                                        // After ValidateAllBands has trimmed from the first
                                        // invalid band onward, the valid count equals the list
                                        // count. Example: three valid bands give index 2, so the
                                        // span runs from bands[0].StartFreq to bands[2].StopFreq.
                                        int numBand_2 = this.GetValidNumBands() - 1;
                                        double startFreq = this.bands[0].StartFreq;
                                        double stopFreq = this.bands[numBand_2].StopFreq;

                                        //Check if cal and the range is in range
                                        isValidate = CheckCalInRange(startFreq, stopFreq);
                                        if (!isValidate) {

                                            this.ChannelComponents.InformClientOfDisplayMessage(this.chanNum, "Not allowed. Band range will exceed that of current cal applied.", MTEnum.DisplayInfoType.MESSAGE);

                                            throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.IFrequencyError, "Band range will exceed that of current applied calibration.", "Not allowed.");

                                        }

                                        // A failure here leaves isOn false but still commits the
                                        // edit through DoneEditing below.
                                        isValidate = this.CheckSweepTypeInRange(startFreq, stopFreq);

                                        this.isOn = isValidate;
                                        this.IsInEditMode = true;

                                        // checkMSFlag true makes DoneEditing throw on invalid
                                        // bands only while the mode ended up on.
                                        this.DoneEditing(true, false);

                                    } else {

                                        this.ChannelComponents.InformClientOfDisplayMessage(this.chanNum, "Not allowed. Range is invalid.", MTEnum.DisplayInfoType.MESSAGE);

                                        throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.IArgumentError, "Range not correct.", "GenRange.");

                                    }
                                } else {

                                    this.ChannelComponents.InformClientOfDisplayMessage(this.chanNum, "Not allowed. NumPoints is invalid.", MTEnum.DisplayInfoType.MESSAGE);

                                    throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.IArgumentError, "NumPoints exceed max allowed.", "GenRange.");

                                }

                            } catch (VNAException.VNAArgumentException pEx) {

                                throw pEx;

                            } catch (Exception pEx) {

                                throw pEx;

                            }

                            #endregion

                        } else {

                            #region Turn Off

                            // Runs the calibration check and commits the off state; value is false
                            // here.
                            this.SetMSOff(value);

                            if (this.IsInDefineMode) {

                                this.IsInDefineMode = false;

                            }

                            #endregion

                        }

                    }

                } catch (VNAException.VNAArgumentException pEx) {

                    throw pEx;

                } catch (Exception pEx) {

                    throw pEx;

                } finally {

                    // Either way define mode ends. After a successful turn-on the property setter
                    // clears it, and otherwise the field is cleared directly. The snapshot is not
                    // copied back in either case.
                    if (this.isOn) {

                        this.IsInDefineMode = false;

                    } else if (this.isInDefineMode) {

                        this.isInDefineMode = false;

                    }

                    // Reports the final isOn, so listeners see false when a check failed.
                    if (this.multipleSrcChange != null) {

                        this.multipleSrcChange(this, new ThreeParamEventArgs<bool>(this.isOn, chanNum, ActionClass.AppName));

                    }

                }

                #endregion

            }

        }

        /// <summary>
        /// When a calibration is on and was taken with multiple source applied, the configured
        /// source range is compared with the cal. If they overlap, a warning is shown and the cal's
        /// corrected status is recomputed; if not, the calibration is turned off. Then isOn takes
        /// value and the edit is committed with DoneEditing(false, false), which neither
        /// re-validates nor throws for invalid bands.
        /// </summary>
        private void SetMSOff(bool value) {

            #region Network Check

            if (this.ChannelComponents != null && this.ChannelComponents.TrCalibrator.CalStatus == true && this.ChannelComponents.TrCalibrator.ExistingCal.MultipleSrcSetup.MsApplyInCal) {

                bool isMSInRange = this.CheckCalInRange();


                if (isMSInRange) {

                    ChannelComponents.InformClientOfDisplayMessage(chanNum, "Calibration may be invalid.  Cal done has MS apply.", ObneTec.MTEnum.DisplayInfoType.WARNING);
                    ((RFCalibrator)ChannelComponents.TrCalibrator).SetCalCorrectedStatus();

                } else {

                    ChannelComponents.TrCalibrator.CalStatus = false;
                    this.ChannelComponents.InformClientOfDisplayMessage(this.chanNum, "Calibration is turned off due to range change.", MTEnum.DisplayInfoType.ERROR);

                }

            }

            #endregion

            this.isOn = value;
            this.IsInEditMode = true;

            this.DoneEditing(false, false);

        }

        /// <summary>
        /// True as soon as one working band has its external module control bit enabled; an empty
        /// list gives false.
        /// </summary>
        public bool AnyExtModuleBitOn() {

            bool anyExtModuleBitOn = false;

            for (int index = 0; index < this.NumBands; index++) {
                if (this[index].ExtModuleCtrlBitEn) {

                    anyExtModuleBitOn = true;
                    break;

                }

            }

            return anyExtModuleBitOn;

        }

        /// <summary>
        /// Same scan as AnyExtModuleBitOn for the internal module control bit.
        /// </summary>
        public bool AnyIntModuleBitOn() {

            bool anyIntModuleBitOn = false;

            for (int index = 0; index < this.NumBands; index++) {
                if (this[index].IntModuleCtrlBitEn) {

                    anyIntModuleBitOn = true;
                    break;

                }

            }

            return anyIntModuleBitOn;

        }

        /// <summary>
        /// Counts every working band, including ones marked invalid, unlike GetValidNumBands.
        /// </summary>
        public int NumBands {

            get { return this.MSBands.Count; }

        }

        /// <summary>
        /// Counts working bands whose IsValidWhenAdd is true, wherever they sit in the list.
        /// </summary>
        internal int GetValidNumBands() {

            int valid = 0;

            foreach (IMultipleSrcBand band in this.MSBands) {


                if (band.IsValidWhenAdd) {
                    valid++;
                }

            }

            return valid;

        }

        /// <summary>
        /// Counts whichever list GetAppropriateBandsListToUse currently returns.
        /// </summary>
        internal int GetAppropriateNumBands {

            get { return this.GetAppropriateBandsListToUse.Count; }

        }

        /// <summary>
        /// Returns the snapshot while define mode is on and the snapshot is non-empty, otherwise
        /// the working list. Listeners then read the pre-define bands during define mode.
        /// </summary>
        internal List<IMultipleSrcBand> GetAppropriateBandsListToUse {

            get {

                if (this.IsInDefineMode && this.storedBands.Count > 0) {

                    return this.storedBands;

                } else {

                    return this.bands;

                }

            }

        }

        /// <summary>
        /// List&lt;T&gt;.GetEnumerator returns a struct; the cast boxes it into the interface. Only
        /// the working list is enumerated.
        /// </summary>
        public IEnumerator<IMultipleSrcBand> GetEnumerator() {

            return (IEnumerator<IMultipleSrcBand>)this.MSBands.GetEnumerator();

        }

        /// <summary>
        /// Indexes the working list only, regardless of define mode; GetAppropriateBandToUse is the
        /// define-aware lookup.
        /// </summary>
        public IMultipleSrcBand this[int key] {

            get { return this.MSBands[key]; }
            set { this.MSBands[key] = value; }

        }

        /// <summary>
        /// Pushes the channel's point ceiling into the action class, the same call DoneEditing
        /// makes.
        /// </summary>
        private void SetMaxPointsAllow() {

            this.ActionClass.AdjustMaxPoints(this.WorkingChan.MaxPointsAllow);

        }

        #endregion

        #region Band Control

        /// <summary>
        /// Band 0 always passes. For any later band, it throws when the previous band already stops
        /// at or above the channel's maximum allowed frequency. It therefore never returns false.
        /// </summary>
        private bool ValidateMaxFreqReached(int bandNum) {

            bool isValid = true;

            if (bandNum != 0) {


                if (bands[bandNum - 1].StopFreq >= WorkingChan.MaxFreqAllow) {
                    isValid = false;
                    throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.IFrequencyError, "Maximum Frequency has been reached.", "MultipleSourceControl");
                }

            }

            return isValid;

        }

        /// <summary>
        /// Replaces every working band with one band covering the unfudged configuration range. It
        /// then enters edit mode and raises the ClearAllBands band event. The snapshot is left as
        /// it is.
        /// </summary>
        public void ClearAllBands() {

            this.MSBands.Clear();

            SystemConfiguration sysCfg = (SystemConfiguration)this.SysConfig;
            this.CreateInitialBand(sysCfg.GetLowSrcFreq(), sysCfg.GetHighSrcFreq());

            this.IsInEditMode = true;

            this.SendEventToListener(new MultipleSrcEventArgs(MTEnum.MSEventSrc.ClearAllBands));

        }

        /// <summary>
        /// The channel entry for this object's chanNum, read through ChannelComponents without a
        /// null check.
        /// </summary>
        private IChannel WorkingChan {

            get { return this.ChannelComponents.SysControl.ChannelCollection[this.chanNum]; }

        }

        /// <summary>
        /// Returns true when at least one working band has IsValidWhenAdd false.
        /// </summary>
        private bool AnyBandMarkInvalid() {

            bool valid = false;

            foreach (IMultipleSrcBand memBand in this.MSBands) {

                if (!memBand.IsValidWhenAdd) {
                    valid = true;
                    break;
                }

            }

            return valid;

        }

        /// <summary>
        /// Acts only in edit mode. Invalid bands are trimmed first. In define mode every band is
        /// validated, and success leaves define mode. Otherwise validation runs only when
        /// doValidate is set and a band is still marked invalid. A failure throws only when
        /// checkMSFlag is set and the mode is on. Limits and action flags are pushed either way.
        /// Only a successful pass leaves edit mode and raises DoneEditing, so a failed pass can be
        /// retried.
        /// </summary>
        internal void DoneEditing(bool checkMSFlag, bool doValidate) {

            try {

                if (this.IsInEditMode) {

                    bool done = true;
                    this.DeleteInvalidBand();

                    //When Define the initial Range, always has to check every bands.
                    if (this.IsInDefineMode) {

                        done = this.ValidateAllBands();
                        if (done) {
                            this.IsInDefineMode = false;
                        }

                    } else {

                        if (doValidate && this.AnyBandMarkInvalid()) {

                            done = this.ValidateAllBands();

                            if (!done) {
                                if (checkMSFlag && this.IsMultipleSourceOn) {

                                    throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.IFrequencyError, "There are some invalid bands.", "Invalid Bands.");

                                }

                            }

                        }

                    }

                    // Limits are pushed before SettingChanges so the action class sees the
                    // channel's current minimum, maximum and point ceiling.
                    this.ActionClass.AdjustMinMaxFreqs(this.WorkingChan.MinFreqAllow, this.WorkingChan.MaxFreqAllow);
                    this.ActionClass.AdjustMaxPoints(this.WorkingChan.MaxPointsAllow);

                    this.ActionClass.SettingChanges();

                    // The sweep type is read from the collection's active channel, not from this
                    // object's chanNum; sweep types other than frequency and power set no flags.
                    if (this.ChannelComponents.SysControl.ChannelCollection.ActiveChannel.CurrentApplication.SweepType == MTEnum.SweepTypeEnum.Frequency) {

                        // The frequency sweep resends the frequency list; the power branch below
                        // sends the power list instead, with the same stop, start and buffer
                        // flags.
                        this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.SendFreqList | ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.ReconfigureDataBuffer | ActionBitField.Flag.UpdateRcvrFreqList);

                    } else if (this.ChannelComponents.SysControl.ChannelCollection.ActiveChannel.CurrentApplication.SweepType == MTEnum.SweepTypeEnum.Power) {

                        this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep | ActionBitField.Flag.SendPowerList | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.ReconfigureDataBuffer | ActionBitField.Flag.UpdateRcvrFreqList);

                    }

                    // When validation failed, edit mode stays on and no DoneEditing event is
                    // raised.
                    if (done) {

                        this.IsInEditMode = false;

                        #region Done Editing Event

                        this.SendEventToListener(new MultipleSrcEventArgs(MTEnum.MSEventSrc.DoneEditing));

                        #endregion

                    }

                }

            } catch (VNAException.VNAArgumentException pEx) {

                // Argument errors reach the caller; any other failure is only logged.
                throw pEx;

            } catch (Exception pEx) {

                MtELWrapper.WriteErrorToEventLog("Exception caught in DoneEditing.", pEx);

            }

        }

        /// <summary>
        /// Requests validation of marked bands but never throws for invalid bands, because
        /// checkMSFlag is false.
        /// </summary>
        public void DoneEditing() {

            #region Error Check

            this.DoneEditing(false, true);

            #endregion

        }

        /// <summary>
        /// Goes through the property so the on-branch below turns the mode off and takes the
        /// snapshot.
        /// </summary>
        public void SetInDefineMode() {

            this.IsInDefineMode = true;

        }

        /// <summary>
        /// Entering define mode turns multiple source off first, raising the mode event, and then
        /// copies the working bands into the snapshot, creating it when null. Leaving only clears
        /// the flag and keeps the snapshot. Assigning the current value does nothing.
        /// </summary>
        public bool IsInDefineMode {

            get { return this.isInDefineMode; }

            internal set {

                #region  Error Check

                if (value != this.isInDefineMode) {

                    if (value) {

                        #region Set True

                        if (this.IsMultipleSourceOn) {

                            this.SetMSOff(false);
                            if (this.multipleSrcChange != null) {

                                this.multipleSrcChange(this, new ThreeParamEventArgs<bool>(this.isOn, chanNum, ActionClass.AppName));

                            }

                        }

                        if (this.storedBands == null) {
                            this.storedBands = new List<IMultipleSrcBand>();
                        }

                        HelperFunctions.CloneMultipleSrcBands(this.bands, this.storedBands, this);

                        #endregion

                    }

                    this.isInDefineMode = value;

                }

                #endregion

            }

        }

        /// <summary>
        /// Raises EditModeChangedEvent only when the value actually changes; the event reads
        /// ActionClass.AppName, so the action class must be set.
        /// </summary>
        public bool IsInEditMode {

            get { return this.isInEditMode; }

            set {

                #region Error Check

                if (this.isInEditMode != value) {

                    this.isInEditMode = value;

                    if (this.multipleSrcEdit != null) {

                        this.multipleSrcEdit(this, new ThreeParamEventArgs<bool>(this.isInEditMode, chanNum, ActionClass.AppName));

                    }

                }

                #endregion

            }

        }

        /// <summary>
        /// Builds band number bandToAdd seeded with the previous band's StopFreq plus 10.0 and
        /// inserts it at that index. It links the new band back to its predecessor. bandToAdd has
        /// to be between 1 and the current count. Example: a previous stop of 3e9 seeds 3e9 + 10.
        /// </summary>
        private void AddBandToEnd(int bandToAdd) {

            MultipleSrcBand prevBand = (MultipleSrcBand)MSBands[bandToAdd - 1];
            MultipleSrcBand nowBand = new MultipleSrcBand(bandToAdd, this, prevBand.StopFreq + 10.0);

            this.MSBands.Insert(bandToAdd, nowBand);

            nowBand.PrevBand = prevBand;
            nowBand.NextBand = null;
            return;

        }

        /// <summary>
        /// Appends one band after the last. A trial band is built and, outside define mode,
        /// validated. A failed validation does not block the add; the band added in finally is then
        /// marked invalid, so a later DeleteInvalidBand or DoneEditing trims it. An exception from
        /// the validator or from building the band clears done, so nothing is added.
        /// </summary>
        public void AddBand() {

            bool done = true;

            int idx = this.NumBands;

            bool isValidFreq = true;

            #region Error Check

            try {

                // The validator may throw or rewrite idx through the ref; the rewritten value is
                // used for the rest of the method.
                this.BandNumValidator.Validate(idx, ref idx);

                MultipleSrcBand prevBand = (MultipleSrcBand)MSBands[idx - 1];
                // This trial band is only validated and then discarded; AddBandToEnd builds the
                // band that is actually inserted.
                MultipleSrcBand newBand_2 = new MultipleSrcBand(idx, this, prevBand.StopFreq + 10.0);

                done = true;

                //when not inDefineMode, validate the band when add.
                if (!this.IsInDefineMode) {
                    done = ValidateAllSrc(newBand_2);
                }


                // The failure is remembered in isValidFreq, and done is reset so the finally block
                // still adds the band.
                if (!done) {

                    isValidFreq = false;
                    done = true;

                }

                #endregion

            } catch (VNAException.VNAArgumentException pEx) {

                done = false;

                throw pEx;

            } catch (Exception pEx) {

                done = false;

                throw pEx;

            } finally {

                if (done) {

                    this.IsInEditMode = true;
                    this.AddBandToEnd(idx);


                    //Set Invalid when add band if the last band was found invalid from band initiation.
                    if (!isValidFreq) {

                        ((MultipleSrcBand)MSBands[idx]).SetIsValidWhenAdd(false);

                    }

                    this.SendEventToListener(new MultipleSrcEventArgs(MTEnum.MSEventSrc.AddBand));

                }

            }

        }

        /// <summary>
        /// The validator checks bandNum and supplies idx, which starts one past the count and is
        /// used to index the previous band. Here a failed validation is an error: a message is
        /// posted and the method throws, so nothing is added. Unlike the parameterless overload, no
        /// AddBand event is raised.
        /// </summary>
        public void AddBand(int bandNum) {
            bool done = true;

            int idx = this.NumBands + 1;

            try {

                this.BandNumValidator.Validate(bandNum, ref idx);

                MultipleSrcBand prevBand = (MultipleSrcBand)MSBands[idx - 1];
                MultipleSrcBand newBand_2 = new MultipleSrcBand(idx, this, prevBand.StopFreq + 10.0);

                done = ValidateAllSrc(newBand_2);

                if (!done) {
                    this.ChannelComponents.InformClientOfDisplayMessage(chanNum, "Not allow to add, Maximum Frequency has been reached.", ObneTec.MTEnum.DisplayInfoType.ERROR);
                    throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.IFrequencyError, "Maximum Frequency has been reached.", "MultipleSourceControl");
                }

            } catch (Exception pEx) {

                done = false;

                throw pEx;

            } finally {

                if (done) {

                    // Only indexes at or past the second-to-last position insert; example: with 3
                    // bands, idx 2 or 3 adds and idx 1 adds nothing.
                    if (idx >= bands.Count - 1) {
                        this.IsInEditMode = true;
                        this.AddBandToEnd(idx);

                    }

                }

            }
        }

        /// <summary>
        /// Removes the last working band; deleting the only band recreates a full-range band, so at
        /// least one band always remains.
        /// </summary>
        public void DeleteBand() {

            this.IsInEditMode = true;

            this.MSBands.RemoveAt(this.NumBands - 1);

            if (this.NumBands == 0) {

                SystemConfiguration sysCfg = (SystemConfiguration)this.SysConfig;
                this.CreateInitialBand(sysCfg.GetLowSrcFreq(), sysCfg.GetHighSrcFreq());

            }
            this.SendEventToListener(new MultipleSrcEventArgs(MTEnum.MSEventSrc.DeleteBand));

        }

        public void DeleteBand(int bandNum) {


        }


        /// <summary>
        /// Wraps the band event with this channel and the application name; nothing is sent when
        /// there is no subscriber.
        /// </summary>
        public void SendEventToListener(MultipleSrcEventArgs args) {

            if (this.multipleSrcBandChange != null) {

                this.multipleSrcBandChange(this, new ThreeParamEventArgs<MultipleSrcEventArgs>(args, chanNum, ActionClass.AppName));

            }

        }

        public void SetEditMode(bool mode) {

            this.IsInEditMode = mode;

        }

        /// <summary>
        /// Maps the band through the equation factor Multiplier / Divisor plus Offset, and requires
        /// every mapped frequency to fall within low to high inclusive. In CW mode only factor
        /// times offset is checked; otherwise start and then stop are checked. Example: factor 2,
        /// offset 0, band 1e9 to 3e9 and limits 10e6 to 5e9 give a start of 2e9 (inside) and a stop
        /// of 6e9 (outside), so it fails.
        /// </summary>
        private static bool ValidateSrc(MultipleSrcEventArgs args, double lowFreq, double highFreq, ref string errorString) {

            bool isValidate = true;

            isValidate = ValidateStartStopWithinRange(args.StartFreq, args.StopFreq);

            if (!isValidate) {
                // Only this failure sets errorString; range failures leave it unchanged, and
                // callers append their own text.
                errorString = "Start must be less than stop";
                return isValidate;
            }



            //this is a check of the multiple source range
            double SourceHighFreq = highFreq;
            double SourceLowFreq = lowFreq;
            double rangeEnd;
            double mult = args.Multiplier;
            double denom = args.Divisor;
            double offset = args.Offset;
            double factor = mult / denom;

            // A 0/0 equation gives NaN and marks the band invalid. The checks below only ever set
            // false, so they cannot clear this result.
            if (Double.IsNaN(factor)) {
                isValidate = false;
            }

            if (args.CwFlag) {

                rangeEnd = factor * offset;

                if (rangeEnd < SourceLowFreq || rangeEnd > SourceHighFreq) {

                    isValidate = false;

                }


            } else {

                //Check Start Freq
                rangeEnd = factor * args.StartFreq + offset;

                if (rangeEnd < SourceLowFreq || rangeEnd > SourceHighFreq) {

                    isValidate = false;
                } else {

                    rangeEnd = factor * args.StopFreq + offset;

                    if (rangeEnd > SourceHighFreq || rangeEnd < SourceLowFreq) {

                        isValidate = false;

                    }
                }

            }


            return isValidate;

        }

        /// <summary>
        /// System-wide external source state, as opposed to ChanExtSrc, which is this channel's
        /// activation of each source.
        /// </summary>
        private IExternalSrcCollection SystemExtSrc {

            get { return this.SysCtrl.ExternalSrcs; }

        }

        private IExternalSrcChanConfigCollection ChanExtSrc {

            get { return this.SysCtrl.ChannelCollection[chanNum].ExternalSrcControl; }

        }

        /// <summary>
        /// Checks the Source1 source equation against the fudged source limits, then the Source1
        /// receiver equation against the fudged receiver limits. It stops at the first failure.
        /// bandNum is used directly as an index into MSBands.
        /// </summary>
        private bool ValidateAllSrc(int bandNum) {

            bool isValidate = true;
            string errorString = "";

            // Source
            double high = ((SystemConfiguration)this.SysConfig).GetHighSrcFreqFudge();
            double low = ((SystemConfiguration)this.SysConfig).GetLowSrcFreqFudge();

            //Specified Src Eqn
            IMSEqnInfo info = MSBands[bandNum].MSEquations[MTEnum.MSEqnSrc.Source][MTEnum.SrcEnum.Source1];
            MultipleSrcEventArgs args = new MultipleSrcEventArgs(info, MSBands[bandNum].StartFreq, MSBands[bandNum].StopFreq);
            if (!MultipleSourceControl.ValidateSrc(args, low, high, ref errorString)) {
                isValidate = false;
                return isValidate;
            }
            if (!isValidate)
                return isValidate;



            //Receiver
            high = SysConfig.HighRcvrFreqFudge;
            low = SysConfig.LowRcvrFreqFudge;

            info = MSBands[bandNum].MSEquations[MTEnum.MSEqnSrc.Receiver][MTEnum.SrcEnum.Source1];
            args = new MultipleSrcEventArgs(info, MSBands[bandNum].StartFreq, MSBands[bandNum].StopFreq);
            if (!MultipleSourceControl.ValidateSrc(args, low, high, ref errorString)) {
                isValidate = false;
                return isValidate;
            }

            return isValidate;

        }

        /// <summary>
        /// Same two checks as the index overload, for a band object that need not be in the list,
        /// such as AddBand's trial band.
        /// </summary>
        private bool ValidateAllSrc(IMultipleSrcBand bandInfo) {

            bool isValidate = true;
            string errorString = "";

            // Source
            double high = ((SystemConfiguration)this.SysConfig).GetHighSrcFreqFudge();
            double low = ((SystemConfiguration)this.SysConfig).GetLowSrcFreqFudge();

            //Specified Src Eqn
            IMSEqnInfo info = bandInfo.MSEquations[MTEnum.MSEqnSrc.Source][MTEnum.SrcEnum.Source1];
            MultipleSrcEventArgs args = new MultipleSrcEventArgs(info, bandInfo.StartFreq, bandInfo.StopFreq);
            if (!MultipleSourceControl.ValidateSrc(args, low, high, ref errorString)) {
                isValidate = false;
                return isValidate;
            }
            if (!isValidate)
                return isValidate;

            //Receiver
            high = SysConfig.HighRcvrFreqFudge;
            low = SysConfig.LowRcvrFreqFudge;

            info = bandInfo.MSEquations[MTEnum.MSEqnSrc.Receiver][MTEnum.SrcEnum.Source1];
            args = new MultipleSrcEventArgs(info, bandInfo.StartFreq, bandInfo.StopFreq);
            if (!MultipleSourceControl.ValidateSrc(args, low, high, ref errorString)) {
                isValidate = false;
                return isValidate; ;
            }

            return isValidate;

        }

        /// <summary>
        /// ModifyAllSeries re-checks the whole band named by args.BandNum. Any other event checks
        /// just the one equation described by args against the limits of its kind, and an Empty
        /// equation source always passes.
        /// </summary>
        public bool ValidateBand(MultipleSrcEventArgs args) {

            bool isValidate = true;
            string errorString = "";

            if (args.EventSrc == MTEnum.MSEventSrc.ModifyAllSeries) {
                isValidate = ValidateAllSrc(args.BandNum);

            } else {

                // These defaults stay in effect for equation kinds that GetSrcHighAndLowFreq does
                // not handle.
                double high = ((SystemConfiguration)this.SysConfig).GetHighSrcFreqFudge();
                double low = ((SystemConfiguration)this.SysConfig).GetLowSrcFreqFudge();
                GetSrcHighAndLowFreq(args, ref high, ref low);

                if (args.EqnSrc != MTEnum.MSEqnSrc.Empty) {
                    isValidate = ValidateSrc(args, low, high, ref errorString);
                }

            }

            return isValidate;

        }

        /// <summary>
        /// Source and Receiver use their fudged configuration limits. An External equation uses
        /// that source's own range when the source is active on this channel, otherwise the fudged
        /// source limits. Any other kind leaves the caller's values unchanged.
        /// </summary>
        private void GetSrcHighAndLowFreq(MultipleSrcEventArgs args, ref double highFreq, ref double lowFreq) {

            switch (args.EqnSrc) {

                case MTEnum.MSEqnSrc.Source:

                    highFreq = ((SystemConfiguration)this.SysConfig).GetHighSrcFreqFudge();
                    lowFreq = ((SystemConfiguration)this.SysConfig).GetLowSrcFreqFudge();
                    break;

                case MTEnum.MSEqnSrc.External: {

                        // args.SrcNum is cast straight to ExtSrcEnum, so equation source numbers
                        // must match that enum's numbering.
                        if (this.ChanExtSrc[(MTEnum.ExtSrcEnum)args.SrcNum].IsActive) {

                            highFreq = SysCtrl.ExternalSrcs[(MTEnum.ExtSrcEnum)args.SrcNum].HighFreq;
                            lowFreq = SysCtrl.ExternalSrcs[(MTEnum.ExtSrcEnum)args.SrcNum].LowFreq;

                        } else {

                            highFreq = this.SysConfig.HighSrcFreqFudge;
                            lowFreq = this.SysConfig.LowSrcFreqFudge;

                        }

                    }

                    break;

                case MTEnum.MSEqnSrc.Receiver:
                    {
                        highFreq = SysConfig.HighRcvrFreqFudge;
                        lowFreq = SysConfig.LowRcvrFreqFudge;
                    }
                    break;
            }

        }

        /// <summary>
        /// Equal start and stop pass; only a start above the stop fails.
        /// </summary>
        private static bool ValidateStartStopWithinRange(double start, double stop) {

            bool isValidate = true;

            if (start > stop) {

                isValidate = false;

            }

            return isValidate;

        }

        /// <summary>
        /// External equations are checked only when the source is on system-wide and active on this
        /// channel, and otherwise pass unchecked. The first args carries eqnSrc only to pick the
        /// limits. The range check itself uses args built without it, and a failure appends text to
        /// errorString.
        /// </summary>
        public bool ValidateSrc(double start, double stop, IMSEqnInfo eqnInfo, MTEnum.MSEqnSrc eqnSrc, ref string errorString) {

            bool isValidate = true;
            bool validatePass = true;

            #region If External Src Active, Validate

            //If are not using external src, don't need to validate.
            if (eqnSrc == MTEnum.MSEqnSrc.External) {

                validatePass = false;

                if ((this.SystemExtSrc[(MTEnum.ExtSrcEnum)eqnInfo.SrcNum].IsOn) && (this.ChanExtSrc[(MTEnum.ExtSrcEnum)eqnInfo.SrcNum].IsActive)) {
                    validatePass = true;
                }

            }

            #endregion


            if (validatePass) {

                MultipleSrcEventArgs args = new MultipleSrcEventArgs(eqnInfo, eqnSrc, start, stop);

                double high = ((SystemConfiguration)this.SysConfig).GetHighSrcFreqFudge();
                double low = ((SystemConfiguration)this.SysConfig).GetLowSrcFreqFudge();
                GetSrcHighAndLowFreq(args, ref high, ref low);

                isValidate = ValidateSrc(new MultipleSrcEventArgs(eqnInfo, start, stop), low, high, ref errorString);

                if (!isValidate) {

                    errorString = errorString + " Eqn. out of range.";

                }

            }


            return isValidate;

        }

        /// <summary>
        /// Stops at the first failing working band, leaving that band's message in errorString; an
        /// empty list returns true.
        /// </summary>
        public bool ValidateCurrentExtSrcForAllBand(MTEnum.ExtSrcEnum srcNum, ref string errorString) {

            bool valid = true;

            foreach (IMultipleSrcBand band in MSBands) {

                valid = ValidateCurrentExtSrc(band, srcNum, ref errorString);
                if (!valid) {

                    break;
                }

            }

            return valid;

        }

        /// <summary>
        /// Internal-source counterpart of the loop above, with the same first-failure stop.
        /// </summary>
        public bool ValidateCurrentIntSrcForAllBand(MTEnum.IntSrcEnum srcNum, ref string errorString) {

            bool valid = true;

            foreach (IMultipleSrcBand band in MSBands) {

                valid = ValidateCurrentIntSrc(band, srcNum, ref errorString);
                if (!valid) {

                    break;
                }

            }

            return valid;

        }

        /// <summary>
        /// Uses the external source's own unfudged HighFreq and LowFreq with the band's External
        /// equation for that source. srcNum is cast to SrcEnum, so both enums must share numbering.
        /// </summary>
        public bool ValidateCurrentExtSrc(IMultipleSrcBand bandInfo, MTEnum.ExtSrcEnum srcNum, ref string errorString) {

            bool isValidate = true;

            double high = this.SysCtrl.ExternalSrcs[srcNum].HighFreq;
            double low = this.SysCtrl.ExternalSrcs[srcNum].LowFreq;

            //Specified Src Eqn
            IMSEqnInfo info = bandInfo.MSEquations[MTEnum.MSEqnSrc.External][(MTEnum.SrcEnum)srcNum];
            MultipleSrcEventArgs args = new MultipleSrcEventArgs(info, bandInfo.StartFreq, bandInfo.StopFreq);

            isValidate = ValidateSrc(args, low, high, ref errorString);


            return isValidate;

        }

        /// <summary>
        /// Uses the internal source's own range with the band's Source equation at the same number,
        /// cast from IntSrcEnum to SrcEnum.
        /// </summary>
        public bool ValidateCurrentIntSrc(IMultipleSrcBand bandInfo, MTEnum.IntSrcEnum srcNum, ref string errorString) {

            bool isValidate = true;

            double high = this.SysCtrl.InternalSrcs[srcNum].HighFreq;
            double low = this.SysCtrl.InternalSrcs[srcNum].LowFreq;

            //Specified Src Eqn
            IMSEqnInfo info = bandInfo.MSEquations[MTEnum.MSEqnSrc.Source][(MTEnum.SrcEnum)srcNum];
            MultipleSrcEventArgs args = new MultipleSrcEventArgs(info, bandInfo.StartFreq, bandInfo.StopFreq);

            isValidate = ValidateSrc(args, low, high, ref errorString);


            return isValidate;

        }

        /// <summary>
        /// Same source-then-receiver checks as ValidateAllSrc, but appends a text naming which
        /// equation was out of range.
        /// </summary>
        public bool ValidateBand(IMultipleSrcBand bandInfo, ref string errorString) {

            bool isValidate = true;



            // Source
            double high = ((SystemConfiguration)this.SysConfig).GetHighSrcFreqFudge();
            double low = ((SystemConfiguration)this.SysConfig).GetLowSrcFreqFudge();

            //Specified Src Eqn
            IMSEqnInfo info = bandInfo.MSEquations[MTEnum.MSEqnSrc.Source][MTEnum.SrcEnum.Source1];
            MultipleSrcEventArgs args = new MultipleSrcEventArgs(info, bandInfo.StartFreq, bandInfo.StopFreq);
            if (!MultipleSourceControl.ValidateSrc(args, low, high, ref errorString)) {
                isValidate = false;
                errorString = errorString + " Internal Src Eqn. out of range";
                return isValidate;
            }
            if (!isValidate) {
                errorString = errorString + " External Src Eqn. out of range.";
                return isValidate;
            }


            //Receiver
            high = SysConfig.HighRcvrFreqFudge;
            low = SysConfig.LowRcvrFreqFudge;

            info = bandInfo.MSEquations[MTEnum.MSEqnSrc.Receiver][MTEnum.SrcEnum.Source1];
            args = new MultipleSrcEventArgs(info, bandInfo.StartFreq, bandInfo.StopFreq);

            if (!MultipleSourceControl.ValidateSrc(args, low, high, ref errorString)) {
                isValidate = false;
                errorString = errorString + " Rcvr Eqn. out of range";
                return isValidate; ;
            }

            return isValidate;

        }

        /// <summary>
        /// Returns a new BlankMultipleSrcBand on each call; it is not added to any list.
        /// </summary>
        public IMultipleSrcBand GetBlankBand() {

            IMultipleSrcBand blankBand = null;

            blankBand = new BlankMultipleSrcBand();

            return blankBand;

        }

        #region IMultipleSourceControl

        /// <summary>
        /// Returns the Start Frequency for the first band.
        /// </summary>
        public double StartFreq {
            // Reads band 0 from the snapshot while define mode is on, otherwise from the working
            // list.
            get { return this.GetAppropriateBandToUse(0).StartFreq; }
        }

        /// <summary>
        /// Returns the Stop Frequency for the last band.
        /// </summary>
        public double StopFreq {
            // Last index of the define-aware list; example: three bands read index 2.
            get { return this.GetAppropriateBandToUse(this.GetAppropriateNumBands - 1).StopFreq; }
        }

        /// <summary>
        /// Returns the maximum number of points calculated from:
        /// (1) Maximum Points of the system configuration.
        /// (2) External Source
        /// </summary>
        public int MaxPoints {

            // With multiple source off, this is the configuration's point maximum. With it on,
            // each channel-active external source that is on can lower it to its own
            // MaxPtsAllowForSrc. Example: a maximum of 20001 and an active source allowing 4001
            // give 4001.
            get {

                if (this.isOn == false) {

                    return this.SysConfig.MaxNumPointAvailable;

                }

                int max = this.SysConfig.MaxNumPointAvailable;

                foreach (IExternalSrcChanConfig srcConfig in this.ChanExtSrc) {

                    if (srcConfig.IsActive && srcConfig.SrcInfo.IsOn) {

                        if (srcConfig.SrcInfo.MaxPtsAllowForSrc < max) {

                            max = srcConfig.SrcInfo.MaxPtsAllowForSrc;

                        }

                    }

                }

                return max;

            }

        }

        /// <summary>
        /// Starts from the unfudged high source frequency. With ignoreMS false and the mode on, it
        /// starts instead from the last band's stop, capped by external sources. With the mode off
        /// it stays unchanged and uncapped. With ignoreMS true the start value is capped directly.
        /// In Network with a matching cal, a lower cal stop caps it again. Example: 20e9, an active
        /// source up to 12e9 and a cal stop of 8e9 give 8e9.
        /// </summary>
        public double GetMaxfreqAllowed(bool ignoreMS) {

            double freqMax = this.SysConfig.HighSrcFreq;

            if (ignoreMS == false) {

                if (this.IsMultipleSourceOn) {

                    freqMax = this.StopFreq;
                    freqMax = this.FindMaxFreq(freqMax);
                }

            } else {

                freqMax = this.FindMaxFreq(freqMax);

            }

            //If in Network mode with valid calibration, further restrict the freq. by cal stop freq.
            if (this.ActionClass.AppName == MTEnum.ApplicationEnum.Network) {

                if ((this.ChannelComponents.TrCalibrator.CalStatus == true)) {

                    if (this.ChannelComponents.TrCalibrator.ExistingCal.CalSweepType == this.ChannelComponents.ApplicationConfiguration.ActiveSweepType &&
                        this.ChannelComponents.TrCalibrator.ExistingCal.StopFrequency < freqMax) {

                        freqMax = this.ChannelComponents.TrCalibrator.ExistingCal.StopFrequency;

                    }

                }

            }

            return freqMax;

        }

        /// <summary>
        /// Returns the smallest of freq, the HighFreq of each external source that is on and active
        /// on this channel, and the external test set's HighFreq when that is on; it can only lower
        /// freq.
        /// </summary>
        private double FindMaxFreq(double freq) {

            for (MTEnum.ExtSrcEnum src = MTEnum.ExtSrcEnum.Source1; src <= MTEnum.ExtSrcEnum.Source4; src++) {

                if (this.SysCtrl.ExternalSrcs[src].IsOn) {

                    if (this.ChanExtSrc[src].IsActive) {

                        double tempFreq = this.SysCtrl.ExternalSrcs[src].HighFreq;

                        if (tempFreq < freq) {

                            freq = tempFreq;

                        }

                    }

                }

            }

            if (SysConfig.IsExternalPortsTestSetOn) {

                double tempFreq = SysConfig.ExtTestSetInfo.HighFreq;

                if (tempFreq < freq) {

                    freq = tempFreq;

                }

            }


            return freq;

        }

        /// <summary>
        /// Mirrors GetMaxfreqAllowed, but starts from the fudged low source frequency and can only
        /// raise it. Example: a low of 10e6, an active source from 2e9 and a cal start of 1e9 give
        /// 2e9, since the cal start is not above 2e9.
        /// </summary>
        public double GetMinFreqAllowed(bool ignoreMS) {

            double freqMin = this.SysConfig.LowSrcFreqFudge;

            if (ignoreMS == false) {

                if (this.IsMultipleSourceOn) {

                    freqMin = this.StartFreq;
                    freqMin = this.FindMinFreq(freqMin);
                }

            } else {

                freqMin = this.FindMinFreq(freqMin);
            }

            //If in Network mode with valid calibration, further restrict the freq. by cal start freq.
            if (this.ActionClass.AppName == MTEnum.ApplicationEnum.Network) {

                if ((this.ChannelComponents.TrCalibrator.CalStatus == true)) {

                    if (this.ChannelComponents.TrCalibrator.ExistingCal.CalSweepType == this.ChannelComponents.ApplicationConfiguration.ActiveSweepType &&
                        this.ChannelComponents.TrCalibrator.ExistingCal.StartFrequency > freqMin) {

                        freqMin = ChannelComponents.TrCalibrator.ExistingCal.StartFrequency;

                    }

                }

            }

            return freqMin;
        }

        /// <summary>
        /// Returns the largest of freq and the LowFreq of each on-and-active external source and of
        /// the test set when on.
        /// </summary>
        private double FindMinFreq(double freq) {

            for (MTEnum.ExtSrcEnum src = MTEnum.ExtSrcEnum.Source1; src <= MTEnum.ExtSrcEnum.Source4; src++) {

                if (this.SysCtrl.ExternalSrcs[src].IsOn) {

                    if (this.ChanExtSrc[src].IsActive) {

                        double tempFreq = this.SysCtrl.ExternalSrcs[src].LowFreq;
                        if (tempFreq > freq) {

                            freq = tempFreq;

                        }

                    }

                }

            }

            if (SysConfig.IsExternalPortsTestSetOn) {

                double tempFreq = SysConfig.ExtTestSetInfo.LowFreq;

                if (tempFreq > freq) {

                    freq = tempFreq;

                }

            }

            return freq;

        }

        /// <summary>
        /// Raises InvertPhaseChangedEvent on every assignment, even when the value is unchanged,
        /// unlike IsInEditMode.
        /// </summary>
        public bool InvertPhase {
            get {
                return this.invertPhase;
            }
            set {
                this.invertPhase = value;
                if (this.invertPhaseChange != null) {
                    this.invertPhaseChange(this, new ThreeParamEventArgs<bool>(this.invertPhase, chanNum, ActionClass.AppName));
                }
            }
        }
        #endregion

        /// <summary>
        /// Plain flag with no side effects; InitializeFromClone and SetToDefault set it true.
        /// </summary>
        public bool TableReInitialize {
            get { return tableReinitialize; }
            set { this.tableReinitialize = value; }
        }

        /// <summary>
        /// Returns the snapshot band while define mode is on and the snapshot holds at least num
        /// entries, otherwise the working band at num.
        /// </summary>
        internal IMultipleSrcBand GetAppropriateBandToUse(int num) {

            if (this.isInDefineMode && this.storedBands.Count >= num) {
                return this.storedBands[num];
            } else {
                return this[num];
            }

        }

        #endregion

        /// <summary>
        /// Whether multiple source is on; not serialized, so a restored object starts off until
        /// turned on again.
        /// </summary>
        private bool isOn;
        /// <summary>
        /// Working band list, written under the key Bands.
        /// </summary>
        private List<IMultipleSrcBand> bands;
        /// <summary>
        /// Snapshot taken on entering define mode; it is never serialized, so it is null after
        /// deserialization until define mode is entered.
        /// </summary>
        private List<IMultipleSrcBand> storedBands;


        /// <summary>
        /// Not serialized, so after deserialization it holds the enum's default value; the event
        /// arguments and channel lookups use it.
        /// </summary>
        private MTEnum.ChannelEnum chanNum;
        private Validator<int> bandNumValidator;

        private IIActionClass actionClass;
        private bool isInEditMode;
        private bool invertPhase;
        private bool isInDefineMode;
        /// <summary>
        /// Field initializers also run in the deserialization constructor, so this is true after
        /// deserialization too.
        /// </summary>
        private bool tableReinitialize = true;



        /// <summary>
        /// Handlers are not part of the written state; a restored object starts with no
        /// subscribers, which the null checks at each raise site allow for.
        /// </summary>
        [NonSerialized]
        EventHandler<ThreeParamEventArgs<MultipleSrcEventArgs>> multipleSrcBandChange;
        [NonSerialized]
        EventHandler<ThreeParamEventArgs<bool>> multipleSrcEdit;
        [NonSerialized]
        EventHandler<ThreeParamEventArgs<bool>> multipleSrcChange;
        [NonSerialized]
        EventHandler<ThreeParamEventArgs<bool>> invertPhaseChange;

        /// <summary>
        /// Each public event wraps one of the private delegate fields above, which the raise sites
        /// check for null.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<MultipleSrcEventArgs>> MultipleSrcBandChangedEvent {

            add {
                this.multipleSrcBandChange += value;
            }

            remove {
                this.multipleSrcBandChange -= value;
            }

        }

        public event EventHandler<ThreeParamEventArgs<bool>> EditModeChangedEvent {

            add {

                this.multipleSrcEdit += value;

            }

            remove {

                this.multipleSrcEdit -= value;

            }

        }


        public event EventHandler<ThreeParamEventArgs<bool>> MultipleSrcModeChangedEvent {

            add {

                this.multipleSrcChange += value;

            }

            remove {

                this.multipleSrcChange -= value;

            }

        }

        public event EventHandler<ThreeParamEventArgs<bool>> InvertPhaseChangedEvent {

            add {

                this.invertPhaseChange += value;

            }

            remove {

                this.invertPhaseChange -= value;

            }

        }

    }

}
