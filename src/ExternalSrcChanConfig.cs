/*
 * Per-channel state for one external source: whether the channel uses it (IsActive) and whether
 * its flatness calibration is applied. Both setters check the system-wide source found through
 * Parent.SysCtrl.ExternalSrcs by srcNum. They throw VNAArgumentException when the source is off or
 * has no cal, and in a finally block report the stored value through the parent collection.
 * Activation re-queries a source that reads as off. When the ReceiverOffset_007 option and
 * multiple source are on, activation also checks point count and frequency range, and leaves the
 * bit off if either fails. Serialization keeps the number and both flags.
 */
using System;
using VallaLio.Impl.ActionClass;
using ObneTec;
using ObneTec.Sweep;
using System.Runtime.Serialization;

namespace VallaLio.Impl
{
    using IExternalSrcChanConfigCollection = ObneTec.IExternalSrcChanConfigCollection;
    using Flag = VallaLio.Impl.ActionClass.ActionBitField.Flag;

    [Serializable]
    class ExternalSrcChanConfig : IExternalSrcChanConfig, ISerializable
    {
        /// <summary>
        /// Selects the system source that SrcInfo, SrcIsOn and SrcFlatCalExist resolve on every
        /// call.
        /// </summary>
        MTEnum.ExtSrcEnum srcNum;
        bool flatnessCalActive;
        bool isActive;

        /// <summary>
        /// Null after deserialization or the one-argument constructor. The setters guard it only
        /// when reporting; their checks dereference it unguarded.
        /// </summary>
        IIExternalSrcChanConfigCollection parent;
        internal IIExternalSrcChanConfigCollection Parent { get { return parent; } set { parent = value; } }

        public ExternalSrcChanConfig(MTEnum.ExtSrcEnum srcNum, IIExternalSrcChanConfigCollection parent)
        {
            this.srcNum = srcNum;
            this.parent = parent;
        }

        /// <summary>
        /// Without a parent, neither flag can be set to true, since the checks read Parent.SysCtrl.
        /// </summary>
        public ExternalSrcChanConfig(MTEnum.ExtSrcEnum srcNum)
        {
            this.srcNum = srcNum;
        }

        #region Serialization
        /// <summary>
        /// The parent is not restored here and must be assigned afterwards.
        /// </summary>
        private ExternalSrcChanConfig(SerializationInfo info, StreamingContext context)
        {
            try
            {
                srcNum = (MTEnum.ExtSrcEnum)info.GetValue("SrcNum", typeof(MTEnum.ExtSrcEnum));
                isActive = info.GetBoolean("IsActive");
                flatnessCalActive = info.GetBoolean("FlatnessCalActive");
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Deserialization of ExternalSrcChanConfig", e);
                throw e;
            }
        }

        /// <summary>
        /// The keys must match those read in the deserialization constructor.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("SrcNum", srcNum);
                info.AddValue("IsActive", isActive);
                info.AddValue("FlatnessCalActive", flatnessCalActive);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of ExternalSrcChanConfig.", e);
            }
        }
        #endregion

        #region IClonableSetting Methods

        /// <summary>
        /// A VNAArgumentException is swallowed, so a refused activation keeps the current values
        /// and also skips copying FlatnessCalActive.
        /// </summary>
        internal void InitializeFromClone(IExternalSrcChanConfig clone)
        {
            try
            {
                // only initializing the active bit & flatness cal fields

                // Set IsActive first then followed by FlatnessCalActive so the error message can be rightly informed.
                IsActive = clone.IsActive;
                FlatnessCalActive = clone.FlatnessCalActive;
            }
            catch (VNAException.VNAArgumentException)
            {
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in trying to InitializeFromClone in ExternalSrcChanConfig.", e);
                throw e;
            }
        }

        /// <summary>
        /// IsActive goes through its setter and raises the active-mode event; the flatness flag is
        /// cleared directly, so no flatness event fires.
        /// </summary>
        internal void SetToDefault()
        {
            try
            {
                // only initializing the active bit & flatness cal fields
                IsActive = false;
                flatnessCalActive = false;// don't set outside cos we don't want to inform cals.
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in trying to SettoDefault in ExternalSrcChanConfig.", e);
                throw e;
            }
        }

        #endregion

        #region Safe referencing

        /// <summary>
        /// Public and settable; changing it retargets every lookup into the system source table.
        /// </summary>
        public MTEnum.ExtSrcEnum SrcNum
        {
            get { return srcNum; }
            set { srcNum = value; }
        }

        #endregion

        #region IExternalSrcChanConfig Members


        /// <summary>
        /// Turning the cal off is always accepted. Turning it on requires the source to be on and
        /// to have a flatness cal.
        /// </summary>
        public bool FlatnessCalActive
        {
            get
            {
                return flatnessCalActive;
            }
            set
            {
                bool informFlatCalModeIsChanged = false;
                try
                {
                    // Setting the value it already has skips both checks.
                    if (value != flatnessCalActive)
                    {
                        if (value == true && SrcIsOn == false)
                            throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.CalNotAvailable,
                                "Src is not turned on.", "Not Available");

                        if (value == true && Parent.SysCtrl.ExternalSrcs[srcNum].SrcPowerConfig.FlatnessCalExist() == false)
                            throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.CalNotAvailable,
                                "Src does not have flatness cal.", "Not Available");

                        flatnessCalActive = value;
                    }
                }
                catch (VNAException.VNAArgumentException e)
                {
                    throw e;
                }
                finally
                {
                    // The event is raised on every set with the stored value, even when the value
                    // was unchanged or a check threw. Because informDSP is false, no DSP action
                    // flag is set here.
                    informFlatCalModeIsChanged = true;
                    if (informFlatCalModeIsChanged && Parent != null)
                        Parent.SendFlatnessCalActiveModeChangedEvent(srcNum, flatnessCalActive, false, Flag.DSPChannelMeasConfig);
                }
            }
        }

        /// <summary>
        /// Null when the channel collection or action class is missing, which makes both validators
        /// return their input unchanged.
        /// </summary>
        IChannel WorkingChan
        {
            get
            {
                if (Parent.SysCtrl.ChannelCollection == null)
                    return null;
                if (Parent.ActionClass == null)
                    return null;
                return Parent.SysCtrl.ChannelCollection[Parent.ActionClass.ChannelNumber];
            }
        }

        public bool IsActive
        {
            get
            {
                return isActive;
            }
            set
            {
                // Also serves as the informDSP flag. It is true only when the bit really changed
                // and passed validation. The finally block sends the event in every case,
                // including unchanged values and thrown exceptions.
                bool informActiveModeIsChanged = false;
                try
                {
                    if (value != isActive)
                    {
                        // Outside initialization, a source that reads as off is queried once more,
                        // and activation fails only if it is still off.
                        if (value == true && SrcIsOn == false
                            && Parent.SysCtrl.InitializationPhase == false)
                        {
                            SrcInfo.QueryExtSrcInfo();

                            if (SrcIsOn == false)
                                throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.CalNotAvailable,
                                    "Src is not turned on.", "Not Available");
                            informActiveModeIsChanged = true;
                            isActive = true;
                        }
                        else
                        {
                            // during initialization phase, use the client sent parameters instead of
                            // relying on querying which is not reliable
                            informActiveModeIsChanged = true;
                            // Covers deactivation, activation of a source already on, and any
                            // change during initialization.
                            isActive = value;
                        }

                        // The pts &  range validation here is used to determined whether the active bit is actually set or not
                        // Therefore it must be done in IsActive setter
                        if (isActive == true)
                        {
                            // Each validator returns its input unless it refuses. A refusal clears
                            // both isActive and the inform flag, so the event reports false
                            // without informing the DSP.
                            informActiveModeIsChanged = ValidatePoints(informActiveModeIsChanged);
                            isActive = informActiveModeIsChanged ? true : false;
                        }

                        if (isActive == true)
                        {
                            informActiveModeIsChanged = ValidateRange(informActiveModeIsChanged);
                            isActive = informActiveModeIsChanged ? true : false;
                        }
                    }
                }
                catch (VNAException.VNAArgumentException e)
                {
                    throw e;
                }
                finally
                {
                    // informActiveMode is decided as true or false earlier in try block.
                    if (Parent != null)
                        Parent.SendActiveModeChangedEvent(srcNum, isActive, informActiveModeIsChanged, Flag.DSPChannelMeasConfig);
                }
            }
        }

        /// <summary>
        /// Checks only when the ReceiverOffset_007 option and multiple source are on, by asking
        /// MultipleSourceControl to validate every band against this source. On failure it posts an
        /// error message and returns false.
        /// </summary>
        private bool ValidateRange(bool modified)
        {
            if (WorkingChan != null)
            {
                if (Parent.SysCtrl.Configuration.OptionsAvailable.ReceiverOffset_007)
                {
                    if (Parent.ActionClass.ChannelComponents.MultipleSourceControl.IsMultipleSourceOn == true)
                    {
                        string str = "";
                        modified = ((MultipleSourceControl)Parent.ActionClass.ChannelComponents.MultipleSourceControl).ValidateCurrentExtSrcForAllBand(srcNum, ref str);

                        if (!modified)
                        {
                            Parent.ActionClass.ChannelComponents.
                                InformClientOfDisplayMessage(Parent.ActionClass.ChannelNumber,
                                             "Not Allowed. Current range is out of src range", MTEnum.DisplayInfoType.Error);
                        }
                    }
                }
            }
            return modified;
        }

        /// <summary>
        /// Checks only when the source's point limit is no larger than the channel's. For example,
        /// with a source limit of 1601, a linear sweep of 2001 points is refused and one of 1001 is
        /// allowed.
        /// </summary>
        private bool ValidatePoints(bool modified)
        {
            if (WorkingChan != null)
            {
                if (Parent.SysCtrl.Configuration.OptionsAvailable.ReceiverOffset_007)
                {
                    // since this function is used to validate when src/chan is turned on, we cannot rely on active_band_ctrl bit
                    // as the bits are reset when the src is turned off, therefore we use multiband
                    if (Parent.ActionClass.ChannelComponents.MultipleSourceControl.IsMultipleSourceOn == true)
                    {
                        // sanity check
                        if (SrcInfo.MaxPtsAllowForSrc <= WorkingChan.MaxPointsAllow)
                        {
                            MTEnum.SweepTypeEnum st = Parent.ActionClass.ChannelComponents.ApplicationConfiguration.ActiveSweepType;
                            int totalPts = 0;
                            // no need for KineticCtrl Point, it doesn't seem to affects the max pt allow
                            switch (st)
                            {
                                case MTEnum.SweepTypeEnum.SegmentedSweep_Freq:
                                    totalPts = ((ObneTec.Sweep.ISegmentedSweep)Parent.ActionClass.ChannelComponents.LinearSegmentedSweep.FreqBased).TotalNumPoints;
                                    break;
                                case MTEnum.SweepTypeEnum.SegmentedSweep_Index:
                                    totalPts = ((ObneTec.Sweep.ISegmentedSweep)Parent.ActionClass.ChannelComponents.LinearSegmentedSweep.IndexBased).TotalNumPoints;
                                    break;
                                case MTEnum.SweepTypeEnum.LinearFrequency:
                                case MTEnum.SweepTypeEnum.StepFrequency:
                                case MTEnum.SweepTypeEnum.TimeSweep:
                                    if (Parent.ActionClass.ChannelComponents.LinearFrequencySweep.CwMode.IsCwOn)
                                        totalPts = Parent.ActionClass.ChannelComponents.LinearFrequencySweep.CwMode.NumPoints;
                                    else
                                        totalPts = Parent.ActionClass.ChannelComponents.LinearFrequencySweep.Frequency.NumPoints;
                                    break;
                                case MTEnum.SweepTypeEnum.Power:
                                    totalPts = Parent.ActionClass.ChannelComponents.LinearPowerSweep.NumPoints;
                                    break;
                                default:
                                    break;
                            }

                            if (totalPts > SrcInfo.MaxPtsAllowForSrc)
                            {
                                Parent.ActionClass.ChannelComponents.
                                    InformClientOfDisplayMessage(Parent.ActionClass.ChannelNumber,
                                                 "Not Allowed. Pts present is bigger than that allow for this src.", MTEnum.DisplayInfoType.Error);
                                modified = false;
                            }
                        }
                    }
                }
            }
            return modified;
        }

        /// <summary>
        /// Looked up on every call, so it reflects the current system source and requires Parent.
        /// </summary>
        public bool SrcFlatCalExist
        {
            get { return Parent.SysCtrl.ExternalSrcs[srcNum].SrcPowerConfig.FlatnessCalExist(); }
        }

        public bool SrcIsOn
        {
            get { return Parent.SysCtrl.ExternalSrcs[srcNum].IsOn; }
        }

        /// <summary>
        /// Returned as IExternalSrc, which exposes QueryExtSrcInfo and MaxPtsAllowForSrc to the
        /// setter and the validators.
        /// </summary>
        public IExternalSrc SrcInfo
        {
            get
            {
                return Parent.SysCtrl.ExternalSrcs[srcNum];
            }
        }

        #endregion
    }
}
