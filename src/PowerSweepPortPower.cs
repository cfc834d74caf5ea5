/*
 * Holds one port's power-sweep settings for a channel: start, stop, step, single-power value,
 * offset and linear power calibration state. The property setters clamp and validate input. They
 * keep start and stop at least 0.02 apart by moving the opposite end and retuning the validator
 * limits, and they snap values to an existing high-power RF calibration's power points when one
 * applies. Each accepted change raises action flags on the channel's action class, marks the power
 * and index lists stale, and notifies clients through the parent collection. GeneratePowerList
 * later rebuilds pwrList and pwrIndexList, either copied from the calibration's port setup or
 * computed from start, stop and step. ActionClass, the parent and the validators must all be
 * assigned before the setters run, because they read through them.
 */
using System;
using System.Collections.Generic;
using ObneTec;
using ObneTec.MTEnum;
using VallaLio.Impl.Validation;
using System.Runtime.Serialization;
using VallaLio.Impl.ActionClass;
using VallaLio.Impl.PostProcessing;
using ObneTec.VNAException;
using VallaLio.Impl;
using ObneTec.PostProcessing;

namespace VallaLio.Impl
{
    /// <summary>
    /// Serialization stores only start, stop, single-power mode and value, offset, linear-cal state
    /// and the linear cal object. The validators, lists, step size, point count, action class and
    /// parent are not written, so a deserialized instance has null ActionClass and parent until
    /// they are assigned.
    /// </summary>
    [Serializable()]
    class PowerSweepPortPower : IPowerSweepPortPower, ISerializable
    {
        /// <summary>
        /// Raised whenever a setting changes. GeneratePowerList and GenerateRFCalPowerList rebuild
        /// the lists only while it is true and then clear it, and EffPowerListDisplay throws
        /// NotReady while it is true.
        /// </summary>
        private bool updatePowerList = true;
        /// <summary>
        /// Within this class these two flags are only ever set to true; the internal properties
        /// below let other code reset them.
        /// </summary>
        private bool needToSendPowerList = true;
        private bool needToSendPowerIndex = true;
        // power list is required in Calibration case.
        private List<float> pwrList = new List<float>();
        /// <summary>
        /// One entry per sweep point, each an index into pwrList. In single-power mode the RF-cal
        /// path makes every entry point at the same power.
        /// </summary>
        private List<int> pwrIndexList = new List<int>();
        /// <summary>
        /// None of the validators is created in this class. They arrive through the public
        /// properties, and the power setters read and rewrite their Min and Max, so they must be
        /// assigned first.
        /// </summary>
        private Validator<float> startPowerValidator;
        private Validator<float> stopPowerValidator;
        private Validator<float> stepSizeValidator;
        private Validator<float> powerOffsetValidator;
        private Validator<float> singlePowerValidator;

        private float startPower;
        private float stopPower;
        private float stepSize;
        private bool isSinglePower;
        private float powerOffset;
        private float singlePower;
        private IIActionClass actionClass;
        private PortNumberEnum portNumber;
        private ILinearPowerCalibration linearPowerCal;
        private bool isLinearCalOn = false;
        private PowerSweepPortPowerCollection parent;
        /// <summary>
        /// Point count set through NumPoints; it sizes the lists and bounds the loops that fill
        /// them.
        /// </summary>
        private int numPoints;

        /// <summary>
        /// The range starts at -20 up to the configuration's default source power, read through the
        /// parent, so parent must be non-null. Step, offset and single power stay zero, and the
        /// action class and validators are left unset.
        /// </summary>
        public PowerSweepPortPower(PortNumberEnum portNumber, PowerSweepPortPowerCollection parent)
        {
            this.portNumber = portNumber;
            this.parent = parent;
            startPower = -20f;
            stopPower = parent.ChannelComponents.SysControl.Configuration.DfltSrcPower;
        }

        #region ISerializable Members

        /// <summary>
        /// Field initializers still run here, so the lists start empty and all three stale flags
        /// are true. Any failure reading the scalar values is logged and rethrown.
        /// </summary>
        private PowerSweepPortPower(SerializationInfo info, StreamingContext context)
        {
            try
            {
                startPower = info.GetSingle("StartPower");
                stopPower = info.GetSingle("StopPower");
                isSinglePower = info.GetBoolean("IsSinglePower");
                singlePower = info.GetSingle("SinglePower");
                powerOffset = info.GetSingle("PowerOffset");
                isLinearCalOn = info.GetBoolean("IsLinearCalOn");
                try
                {
                    // Read in its own try, so a missing entry, or a value that is not a
                    // LinearPowerCal, is swallowed and leaves linearPowerCal null rather than
                    // failing the whole read.
                    linearPowerCal = (LinearPowerCal)info.GetValue("LinearPowerCal", typeof(ILinearPowerCalibration));
                }
                catch (Exception)
                {
                }
            }

            catch (Exception e1)
            {
                // error trap!
                MtELWrapper.WriteErrorToEventLog("Error in serialization of PowerSweepPortPower.", e1);
                throw;
            }
        }

        /// <summary>
        /// Writes the same names the serialization constructor reads. The raw isLinearCalOn field
        /// is written, not the property, whose getter can return false depending on the current
        /// sweep mode.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("StartPower", startPower);
                info.AddValue("StopPower", stopPower);
                info.AddValue("IsSinglePower", isSinglePower);
                info.AddValue("SinglePower", singlePower);
                info.AddValue("PowerOffset", powerOffset);
                info.AddValue("IsLinearCalOn", isLinearCalOn);
                try
                {
                    // Wrapped separately so that a failure storing the cal object does not stop
                    // the scalar values from being written.
                    info.AddValue("LinearPowerCal", this.LinearPowerCal);
                }
                catch (Exception) { }
            }
            catch (Exception e1)
            {
                // error trap!
                MtELWrapper.WriteErrorToEventLog("Error in serialization of PowerSweepPortPower.", e1);
                throw;
            }
        }

        #endregion

        /// <summary>
        /// Copies the scalar settings from another port object. The current linear cal status is
        /// backed up through the hardware cal controller before the clone's cal is copied into the
        /// existing linearPowerCal object. Failures in that step are swallowed. Step size and point
        /// count are not copied. Any other exception is logged and not rethrown, so the caller gets
        /// no error.
        /// </summary>
        internal void InitializeFromClone(IPowerSweepPortPower clone)
        {
            try
            {
                startPower = clone.StartPower;
                stopPower = clone.StopPower;
                isSinglePower = clone.IsSinglePowerOn;
                singlePower = clone.SinglePowerValue;
                powerOffset = clone.PowerOffset;
                isLinearCalOn = clone.IsLinearCalOn;

                // First, backup current value
                try
                {
                    ((LinearPowerCalControl)SysCtrl.Diagnostics.HardwareCal.LinearPowerCalCtrl).backUpLinearCalStatus();
                    ((LinearPowerCal)linearPowerCal).InitializeFromClone(clone.LinearPowerCal);
                }
                catch (Exception) { }

                // All three stale flags are set together, so the next GeneratePowerList rebuilds
                // both lists and both are resent.
                NeedToSendPowerIndex = true;
                NeedToSendPowerList = true;
                UpdatePowerList = true;
                // Stop and start sweep plus buffer clear and reconfigure: the sweep is restarted
                // around the new list rather than patched in place.
                ActionClass.ActionFlag.SetOn(ActionBitField.Flag.UpdatePowerList
                    | ActionBitField.Flag.SendStopSweep
                    | ActionBitField.Flag.SendStartSweep
                    | ActionBitField.Flag.SendPowerList
                    | ActionBitField.Flag.SendPowerIndex
                    | ActionBitField.Flag.ClearDataBuffer
                    | ActionBitField.Flag.ReconfigureDataBuffer
                    | ActionBitField.Flag.SendMeasurementConfig);
                // Called after the flags are set, so the pending flags are already in place when
                // the change is reported.
                ActionClass.SettingChanges();
            }
            catch (Exception e1)
            {
                // error trap!
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of PowerSweepPortPower.", e1);
            }
        }

        /// <summary>
        /// Writes the fields directly, bypassing validators and client notifications. IsLinearCalOn
        /// is the exception: it goes through the property, which notifies the parent and, if the
        /// cal was on, raises model-specific flags.
        /// </summary>
        internal void SetToDefault()
        {
            try
            {
                startPower = -20f;
                stopPower = SysConfig.DfltSrcPower;

                isSinglePower = false;
                // Taken from the -20 start before the model branch, so on the two models below
                // single power stays -20 while start becomes -30.
                singlePower = this.StartPower;
                powerOffset = 0f;
                stepSize = 1f;

                IsLinearCalOn = false;
                if (SysCtrl.NIVNAModel == NIVNAModel.NAHO || SysCtrl.NIVNAModel == NIVNAModel.NIVNA)
                {
                    startPower = -30;
                    stopPower = 10;
                    ((LinearPowerCal)linearPowerCal).SetToDefault();
                    // The linear cal's target start follows the model default start of -30.
                    linearPowerCal.TargetStartPower = startPower;
                }

                NeedToSendPowerIndex = true;
                NeedToSendPowerList = true;
                UpdatePowerList = true;
                ActionClass.ActionFlag.SetOn(ActionBitField.Flag.UpdatePowerList
                    | ActionBitField.Flag.SendStopSweep
                    | ActionBitField.Flag.SendStartSweep
                    | ActionBitField.Flag.SendPowerList
                    | ActionBitField.Flag.SendPowerIndex
                    | ActionBitField.Flag.ClearDataBuffer
                    | ActionBitField.Flag.ReconfigureDataBuffer
                    | ActionBitField.Flag.SendMeasurementConfig);
                ActionClass.SettingChanges();
            }
            catch (Exception e1)
            {
                // error trap!
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetToDefault of PowerSweepPortPower.", e1);
            }
        }

        /// <summary>
        /// Turning the cal off goes through the setter, so the parent hears of it; then the cal
        /// info's exist flag is cleared.
        /// </summary>
        internal void ClearLinearCalExistFlag()
        {
            this.IsLinearCalOn = false;
            ((HardwareCalStatus)this.LinearPowerCal.CalInfo).ClearCalExist();
        }

        /// <summary>
        /// Leaves isLinearCalOn unchanged. If exist is false, the IsLinearCalOn getter turns the
        /// stored state off at its next read.
        /// </summary>
        internal void SetLinearCalExistFlag(bool exist)
        {
            ((HardwareCalStatus)this.LinearPowerCal.CalInfo).CalExist = exist;
        }

        /// <summary>
        /// Channel context for this port. Notifications, action flags, the calibrator and system
        /// control are all reached through it.
        /// </summary>
        public IIActionClass ActionClass
        {
            get { return actionClass; }
            set { actionClass = value; }
        }

        internal bool UpdatePowerList
        {
            get { return updatePowerList; }
            set { updatePowerList = value; }
        }

        internal bool NeedToSendPowerList
        {
            get { return needToSendPowerList; }
            set { needToSendPowerList = value; }
        }

        internal bool NeedToSendPowerIndex
        {
            get { return needToSendPowerIndex; }
            set { needToSendPowerIndex = value; }
        }

        internal PowerSweepPortPowerCollection Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        /// <summary>
        /// Delegates to the parent, so every port of the collection shares one frequency list.
        /// </summary>
        internal List<double> FreqList
        {
            get { return Parent.FreqList; }
            set { Parent.FreqList = value; }
        }

        public List<int> PowerIndexList
        {
            get { return pwrIndexList; }
            set { pwrIndexList = value; }
        }

        public List<float> PowerList
        {
            get { return pwrList; }
            set { pwrList = value; }
        }

        public Validator<float> StartPowerValidator
        {
            get { return startPowerValidator; }
            set { startPowerValidator = value; }
        }

        public Validator<float> StopPowerValidator
        {
            get { return stopPowerValidator; }
            set { stopPowerValidator = value; }
        }

        public Validator<float> StepSizeValidator
        {
            get { return stepSizeValidator; }
            set { stepSizeValidator = value; }
        }

        public Validator<float> PowerOffsetValidator
        {
            get { return powerOffsetValidator; }
            set { powerOffsetValidator = value; }
        }

        public Validator<float> SinglePowerValidator
        {
            get { return singlePowerValidator; }
            set { singlePowerValidator = value; }
        }

        #region PowerSweepProperties

        /// <summary>
        /// Lowers or raises the start validator's minimum. A current start below the new minimum is
        /// pushed up through the StartPower setter, so cal snapping, notifications and action flags
        /// all run.
        /// </summary>
        internal void SetValidatorSpec(float min, float max)
        {
            try
            {
                StartPowerValidator.ValidationSpec.Min = min;
                if (StartPower < min)
                {
                    StartPower = min;
                }
            }
            catch (Exception e1)
            {
                // error trap!
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetValidatorSpec of PowerSweepPortPower.", e1);
            }
        }

        /// <summary>
        /// Once start is known, single power and stop may not go below it. Both minimums become the
        /// start value itself, not start + 0.02.
        /// </summary>
        private void ChangeStartSetValidatorAccordingly(float start)
        {
            SinglePowerValidator.ValidationSpec.Min = start;
            StopPowerValidator.ValidationSpec.Min = start;
        }

        /// <summary>
        /// Mirror of the start case: start and single power may not exceed the new stop.
        /// </summary>
        private void ChangeStopSetValidatorAccordingly(float stop)
        {
            StartPowerValidator.ValidationSpec.Max = stop;
            SinglePowerValidator.ValidationSpec.Max = stop;
        }

        /// <summary>
        /// Same calibrator object that RFCal returns.
        /// </summary>
        private IRFCalibrator Calibrator
        {
            get { return ActionClass.ChannelComponents.TrCalibrator; }
        }

        /// <summary>
        /// True only in plain power-sweep mode, not the swept-frequency variant, and false when no
        /// action class is set.
        /// </summary>
        private bool IsInPowerSweep()
        {
            bool rtn = false;
            if (ActionClass != null && this.ActionClass.ChannelComponents.ApplicationConfiguration.IsPowerSweepMode)
            {
                rtn = true;
            }
            return rtn;
        }

        private IChannel WorkingChan
        {
            get
            {
                return SysCtrl.ChannelCollection[ActionClass.ChannelNumber];
            }
        }

        private IMultipleSourceControl WorkingChanMS
        {
            get
            {
                return ActionClass.ChannelComponents.MultipleSourceControl;
            }
        }

        /// <summary>
        /// Indexes the calibration's power list for this port directly. An index outside the list
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        private float GetCalPower(int index)
        {
            List<float> calList = Calibrator.ExistingCal.PowerSweepSetup[PortNum].PowerList;
            return calList[index];
        }


        /// <summary>
        /// When this port's cal setup is valid, returns the nearest cal power and writes its index
        /// to rtnIndex; otherwise returns the proposal and leaves rtnIndex unchanged. With limit,
        /// the search is bounded by the cal points nearest the start validator's minimum and the
        /// current stop, each found index advanced by one. Without limit, it searches from index 0.
        /// </summary>
        private float GetClosestCalValue(float propose, bool limit, ref int rtnIndex)
        {
            float val = propose;

            if (Calibrator.ExistingCal.PowerSweepSetup[portNumber].ValidForCal)
            {
                List<float> calList = Calibrator.ExistingCal.PowerSweepSetup[PortNum].PowerList;

                int rangeEndIndex = 0;
                int rangeStartIndex = 0;
                int index = 0;
                if (limit)
                {
                    rangeStartIndex = ActionHelper.FindClosestPositionalValue((float)(StartPowerValidator.ValidationSpec.Min), calList, 0);
                    rangeStartIndex++;
                    rangeEndIndex = ActionHelper.FindClosestPositionalValue(StopPower, calList, 0);
                    rangeEndIndex++;

                    index = ActionHelper.FindClosestPositionalValue(propose, calList, rangeStartIndex, rangeEndIndex);
                }
                else
                {
                    index = ActionHelper.FindClosestPositionalValue(propose, calList, rangeEndIndex);
                }

                val = calList[index];
                rtnIndex = index;
            }
            return val;
        }

        /// <summary>
        /// Acts only when a calibrator exists, the channel is in power-sweep mode, calibration is
        /// on and this port's cal setup is valid. Otherwise the proposal is returned as given.
        /// </summary>
        private float ValidateCalPower(float propose, bool limitStop, RangeType type)
        {
            float val = propose;

            if (Calibrator != null && IsInPowerSweep() && Calibrator.CalStatus &&
                Calibrator.ExistingCal.PowerSweepSetup[portNumber].ValidForCal)
            {

                int index = 0;
                float closeVal = propose;
                if (type == RangeType.Stop)
                {
                    val = GetClosestCalValue(closeVal, limitStop, ref index);
                }
                else
                {
                    val = GetClosestCalValue(closeVal, limitStop, ref index);
                }

                // Keeps the two ends off the same cal point. With cal points -20, -15, -10 and
                // stop at -10, a proposed start of -11 snaps to -10, equal to stop, so it moves
                // one point down to -15.
                switch (type)
                {
                    case RangeType.Start:
                        if (val == stopPower)
                        {
                            val = GetCalPower(index - 1);
                        }
                        break;
                    case RangeType.Stop:
                        if (val == startPower)
                        {
                            val = GetCalPower(index + 1);
                        }
                        break;
                }
            }
            return val;
        }

        /// <summary>
        /// tempCloseVal starts as the old start and is passed by reference to the validator. The
        /// finally block always stores it, records this port as last modified and retunes the
        /// single and stop minimums. The value returned is the clamped, cal-snapped value, which
        /// can differ from what the validator kept.
        /// </summary>
        private float SetStartPower(float value)
        {
            float tempCloseVal = startPower;

            try
            {
                // maximun value of start power must be StopPowerValidator.ValidationSpec.Max ( StopPowerValidator.ValidationSpec.Min is equal to
                // StartPowerValidator.ValidationSpec.Max + 0.02f )
                if (value > StopPowerValidator.ValidationSpec.Max - 0.02f)
                {
                    value = StopPowerValidator.ValidationSpec.Max - 0.02f;
                }

                // Start searches with the limit, between the start validator's minimum and the
                // current stop.
                value = ValidateCalPower(value, true, RangeType.Start);

                //  In this case, if start reaches stop, we push
                //  stop to be start +0.02F and update the validator
                if (value >= stopPower)
                {
                    if (value > StopPowerValidator.ValidationSpec.Min &&
                        value < StopPowerValidator.ValidationSpec.Max)
                    {
                        stopPower = (float)value + 0.02f;
                        ChangeStopSetValidatorAccordingly(stopPower);
                    }
                    else
                    {
                        value = StopPowerValidator.ValidationSpec.Max - 0.02f;
                        stopPower = (float)value + 0.02f;
                        ChangeStopSetValidatorAccordingly(stopPower);
                    }
                }
                // In this case, if the distance between start & stop is less than 0.02,
                // we update validator
                else if (stopPower - value < 0.02f)
                {
                    stopPower = (float)value + 0.02f;
                    ChangeStopSetValidatorAccordingly(stopPower);
                }

                // Validate receives tempCloseVal by reference; the finally block stores whatever
                // it holds afterwards.
                StartPowerValidator.Validate(value, ref tempCloseVal);
            }
            catch (VNAArgumentException wrapEx)
            {
                throw wrapEx;
            }
            finally
            {

                // we set it anyway, because we don't have a default value to start up since parameter collection is not persistent.
                startPower = tempCloseVal;
                AssignParentsLastModifiedPort();
                ChangeStartSetValidatorAccordingly(tempCloseVal);
            }

            return value;
        }

        /// <summary>
        /// Under a high-power cal where this port is valid and was calibrated in single-power mode,
        /// the value is replaced by the cal's start and no action flags are raised. Under a
        /// high-power cal where this port is not valid but every valid port is single-power and
        /// items are coupled, the current start is kept. In both cases SetStartPower still runs and
        /// clients are still told.
        /// </summary>
        public float StartPower
        {
            get { return startPower; }

            set
            {
                bool actionOn = true;
                try
                {
                    if (CheckIfCalPortDependence())
                    {
                        if (RFCal.ExistingCal.PowerSweepSetup[portNumber].IsSinglePowerOn)
                        {
                            value = RFCal.ExistingCal.PowerSweepSetup[portNumber].StartPower;
                            actionOn = false;
                        }
                    }
                    else if (CheckIfPowerSweepCal() &&
                        RFCal.ExistingCal.PowerSweepSetup.AllValidPortInSinglePower &&
                        this.Parent.CouplePwrItems)
                    {
                        value = startPower;
                        actionOn = false;
                    }

                    value = SetStartPower(value);
                }
                catch (VNAArgumentException wrapEx)
                {
                    throw wrapEx;
                }
                finally
                {
                    // Runs in finally, so clients get the range even when validation throws; they
                    // receive the restored values.
                    parent.InformClientOfRangeChangeRelatedItems(new PowerSweepEventArgs(
                        portNumber, startPower, stopPower,
                        EffStartPower, EffStopPower,
                        stepSize, ActionClass.ChannelNumber, ActionClass.AppName));
                    // Linear-cal target start is reported only in sweep mode. When items are
                    // coupled, every other port's effective start is reported as well.
                    if (!IsSinglePowerOn)
                    {
                        parent.InformClientOfLCTargetStartPower(
                            new PortRelatedParamEventArgs<float>(EffStartPower,
                            ActionClass.ChannelNumber, ActionClass.AppName, portNumber));
                        if (this.Parent.CouplePwrItems)
                        {
                            foreach (IPowerSweepPortPower powerPort in Parent.PortPowers)
                            {
                                if (powerPort.PortNum != portNumber)
                                {
                                    parent.InformClientOfLCTargetStartPower(
                                        new PortRelatedParamEventArgs<float>(powerPort.EffStartPower,
                                        ActionClass.ChannelNumber, ActionClass.AppName, powerPort.PortNum));
                                }
                            }
                        }
                    }

                    // Also inside finally, so a rejected value still raises the flags, marks the
                    // lists stale and commits before the exception propagates.
                    if (actionOn)
                    {
                        ActionClass.ActionFlag.SetOn(StartPowerValidator.ValidationSpec.ActionNeeded);
                        ActionClass.ResetChannelInSyncWithDSP();
                        ActionClass.SettingChanges();
                        updatePowerList = true;
                        needToSendPowerList = true;
                        needToSendPowerIndex = true;
                        this.CallInstantCommit();
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of SetStartPower. Stop searches the cal points without the start/stop limit, and
        /// an unexpected exception is logged before it is rethrown.
        /// </summary>
        private float SetStopPower(float value)
        {
            // Starts as the old stop, so an error before Validate writes it leaves stop unchanged.
            float tempCloseVal = stopPower;

            try
            {
                // minimum value of stop power must be StartPowerValidator.ValidationSpec.Min + 0.02f
                if (value < StartPowerValidator.ValidationSpec.Min + 0.02f)
                {
                    value = StartPowerValidator.ValidationSpec.Min + 0.02f;
                }

                value = ValidateCalPower(value, false, RangeType.Stop);

                //  In this case, if stop reaches start, we push
                //  start to be stop -0.02F and update the validator
                if (value <= startPower)
                {
                    if (value > StartPowerValidator.ValidationSpec.Min + 0.02f)
                    {
                        startPower = (float)value - 0.02f;
                        ChangeStartSetValidatorAccordingly(startPower);
                    }
                    else
                    {
                        value = StartPowerValidator.ValidationSpec.Min + 0.02f;
                        startPower = (float)value - 0.02f;
                        ChangeStartSetValidatorAccordingly(startPower);
                    }
                }
                // In this case, if the distance between start & stop is less than 0.02,
                // we update validator
                else if (value - startPower < 0.02f)
                {
                    startPower = (float)value - 0.02f;
                    ChangeStartSetValidatorAccordingly(startPower);
                }

                StopPowerValidator.Validate(value, ref tempCloseVal);
            }
            catch (VNAArgumentException wrapEx)
            {
                throw wrapEx;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in setting stopFreq.", ex);
                throw;
            }
            finally
            {
                // we set it anyway, because we don't have a default value to start up since parameter collection is not persistent.
                stopPower = tempCloseVal;
                AssignParentsLastModifiedPort();
                ChangeStopSetValidatorAccordingly(tempCloseVal);
            }


            return value;
        }

        /// <summary>
        /// Same cal rules as StartPower. Unlike StartPower, it sends no linear-cal target
        /// notification, and the returned value of SetStopPower is not used.
        /// </summary>
        public float StopPower
        {
            get { return stopPower; }

            set
            {
                bool actionOn = true;
                try
                {
                    if (CheckIfCalPortDependence())
                    {
                        if (RFCal.ExistingCal.PowerSweepSetup[portNumber].IsSinglePowerOn)
                        {
                            value = RFCal.ExistingCal.PowerSweepSetup[portNumber].StopPower;
                            actionOn = false;
                        }
                    }
                    else if (CheckIfPowerSweepCal() &&
                        RFCal.ExistingCal.PowerSweepSetup.AllValidPortInSinglePower &&
                        this.Parent.CouplePwrItems)
                    {
                        value = stopPower;
                        actionOn = false;
                    }

                    SetStopPower(value);
                }
                catch (VNAArgumentException wrapEx)
                {
                    throw wrapEx;
                }
                finally
                {
                    parent.InformClientOfRangeChangeRelatedItems(new PowerSweepEventArgs(
                        portNumber, startPower, stopPower,
                        EffStartPower, EffStopPower,
                        stepSize, ActionClass.ChannelNumber, ActionClass.AppName));

                    if (actionOn)
                    {
                        // Stop changes raise the start validator's ActionNeeded flags, the same
                        // set that start changes raise.
                        ActionClass.ActionFlag.SetOn(StartPowerValidator.ValidationSpec.ActionNeeded);
                        ActionClass.ResetChannelInSyncWithDSP();
                        ActionClass.SettingChanges();
                        updatePowerList = true;
                        needToSendPowerList = true;
                        needToSendPowerIndex = true;
                        this.CallInstantCommit();
                    }
                }
            }
        }

        /// <summary>
        /// Forces the channel components to commit at once instead of waiting for a later commit.
        /// </summary>
        internal void CallInstantCommit()
        {
            this.ChannelComponents.ForceCommit();
        }

        /// <summary>
        /// Absolute difference, so -20 to 10 gives 30 even if the ends were ever reversed.
        /// </summary>
        public float SpanPower
        {
            get { return Math.Abs(stopPower - startPower); }
        }

        /// <summary>
        /// Plain assignment, with no validation, cal snapping, notification or action flags; it
        /// only marks the lists stale for resending.
        /// </summary>
        internal void SetRange(float start, float stop, float step, float powerOffset)
        {
            startPower = start;
            stopPower = stop;
            stepSize = step;
            this.powerOffset = powerOffset;
            updatePowerList = true;
            NeedToSendPowerList = true;
            NeedToSendPowerIndex = true;
        }

        /// <summary>
        /// Returns false only when the lists are already stale, no action flag is pending (mask 0)
        /// and the local action already carries UpdatePowerList; in every other case it returns
        /// true.
        /// </summary>
        internal bool CheckIfNeedSetAction()
        {
            bool rtnVal = true;
            if (updatePowerList &&
                ActionClass.ActionFlag.Mask == 0UL && ActionClass.LocalAction.AnyOn(ActionBitField.Flag.UpdatePowerList))
            {
                rtnVal = false; // means no change at all!
            }
            return rtnVal;
        }
        
        /// <summary>
        /// Copies step, start and stop from another port, bypassing validators; offset and single
        /// power are not copied. The check reads updatePowerList before this method sets it.
        /// </summary>
        internal void SetRange(IPowerSweepPortPower param)
        {
            stepSize = param.StepSize;
            startPower = param.StartPower;
            stopPower = param.StopPower;
      
            if (CheckIfNeedSetAction())
            {
                updatePowerList = true;
                needToSendPowerList = true;
                needToSendPowerIndex = true;
                ActionClass.ActionFlag.SetOn(StartPowerValidator.ValidationSpec.ActionNeeded);
                ActionClass.SettingChanges();
            }
        }

        /// <summary>
        /// Stores the step without recomputing the point count, marking lists stale or notifying
        /// anyone.
        /// </summary>
        internal void SetStepSize(float val)
        {
            if (val != stepSize)
            {
                stepSize = val;
            }
        }

        /// <summary>
        /// Marks the lists stale only on an actual change, so setting the same count again does
        /// nothing.
        /// </summary>
        public int NumPoints
        {
            get { return numPoints; }
            set
            {
                if (numPoints != value)
                {
                    numPoints = value;
                    UpdatePowerList = true;
                    NeedToSendPowerList = true;
                    NeedToSendPowerIndex = true;
                }
            }
        }

        /// <summary>
        /// Step that spreads span over num - 1 intervals, e.g. span 30 and 1601 points gives 30 /
        /// 1600 = 0.01875. With num 1 the float division by zero gives infinity, or NaN for a zero
        /// span.
        /// </summary>
        private float GetMaxAppropriateStepSize(int num, float span)
        {
            float result = 0f;
            result = span / (float)(num - 1);
            return result;
        }

        /// <summary>
        /// True only in either power-sweep mode, and only while the calibrator is in its RF cal
        /// state or every valid cal port is single-power.
        /// </summary>
        internal bool AllowOneDataPoint()
        {
            bool allowOneDataPoint = false;
            if (ChannelComponents.ApplicationConfiguration.IsPowerSweepMode ||
                ChannelComponents.ApplicationConfiguration.IsPowerSweepSweptFreq)
            {
                if (ChannelComponents.TrCalibrator.InRFCalState ||
                    ChannelComponents.TrCalibrator.ExistingCal.PowerSweepSetup.AllValidPortInSinglePower)
                {
                    allowOneDataPoint = true;
                }
            }
            return allowOneDataPoint;
        }
        /// <summary>
        /// A zero step is raised to 0.01 unless one point is allowed, and then gives one point. The
        /// point count is otherwise recomputed as round(span/step + 1) and capped to the channel
        /// maximum, with the step then stretched to fit. For example, a span of 30 with step 0.01
        /// gives 3001 points; with a cap of 1601 the step becomes 30/1600 = 0.01875.
        /// </summary>
        public float StepSize
        {
            get
            {
                return stepSize;
            }
            // The clamped step is applied in finally, so the point count, action flags and client
            // notification follow every assignment.
            set
            {
                float tempVal = 0f;
                try
                {
                    tempVal = value;

                    if (tempVal == 0 && !AllowOneDataPoint())
                    {
                        tempVal = 0.01f;
                    }
                }
                catch (VNAArgumentException wrapEx)
                {
                    throw wrapEx;
                }
                finally
                {
                    if (stepSize != tempVal + 0.00001 || stepSize != tempVal - 0.00001)
                    {
                        stepSize = tempVal;

                        // A zero step, kept only where one data point is allowed, gives one
                        // point; the span divided by it would be infinite or NaN.
                        int tempNumPoint = stepSize == 0 ? 1 : (int)Math.Round((double)(SpanPower / stepSize + 1.0f));
                        // If either the system-wide or the channel maximum is exceeded, the count
                        // is set to the channel maximum and the step is stretched to fit.
                        if (tempNumPoint > SysConfig.MaxNumPointAvailable ||
                            tempNumPoint > WorkingChan.MaxPointsAllow)
                        {
                            tempNumPoint = WorkingChan.MaxPointsAllow;

                            stepSize = GetMaxAppropriateStepSize(tempNumPoint, SpanPower);
                        }
                        // The point count goes through the parent collection rather than this
                        // port's NumPoints.
                        Parent.SetPowerSweepNumPoints(tempNumPoint);
                        ActionClass.ActionFlag.SetOn(StartPowerValidator.ValidationSpec.ActionNeeded);
                        ActionClass.SettingChanges();
                        AssignParentsLastModifiedPort();
                        
                    }
                    // Sent on every assignment, even when the step is unchanged.
                    parent.InformClientOfRangeChangeRelatedItems(new PowerSweepEventArgs(
                        portNumber, startPower, stopPower,
                        EffStartPower, EffStopPower,
                        stepSize, ActionClass.ChannelNumber, ActionClass.AppName));
                }
            }
        }

        #endregion

        internal IIApplicationAccessPoint ChannelComponents
        {
            get { return ActionClass.ChannelComponents; }
        }

        internal ISystemControl SysCtrl
        {
            get { return ChannelComponents.SysControl; }
        }

        internal ISystemConfiguration SysConfig
        {
            get { return SysCtrl.Configuration; }
        }

        /// <summary>
        /// Internal switch without the cal rules or client notifications. Only on a change does it
        /// mark the power and index lists stale and refresh the channel's horizontal sweep type; it
        /// does not set needToSendPowerList.
        /// </summary>
        internal void SetIsSinglePower(bool val)
        {
            if (isSinglePower != val)
            {
                isSinglePower = val;
                updatePowerList = true;
                needToSendPowerIndex = true;
                ((Channel)SysCtrl.ChannelCollection[ActionClass.ChannelNumber]).UpdateHorizontalSweepType();
            }
        }

        /// <summary>
        /// Each trace in the channel's trace collection has its marker collection told that the
        /// mode changed.
        /// </summary>
        protected void InformMarkerModeChange()
        {
            foreach (ITrace trace in this.ActionClass.ChannelComponents.TraceCollection)
            {
                ((MarkerCollection)trace.MarkerCollection).InformMarkerModeChange();
            }
        }

        #region IPowerSweepPortPower Members
        /// <summary>
        /// Tolerates a null parent, unlike most other members, which call parent directly.
        /// </summary>
        internal void AssignParentsLastModifiedPort()
        {
            if (Parent != null)
                Parent.LastModifiedPort = portNumber;
        }

        /// <summary>
        /// Under a high-power cal, single-power mode cannot be turned off for a port that was
        /// calibrated single-power. It also cannot be turned off for an invalid port when all valid
        /// ports are single-power and items are coupled. The horizontal sweep type refreshes only
        /// on a change.
        /// </summary>
        public bool IsSinglePowerOn
        {
            get { return isSinglePower; }
            set
            {
                try
                {
                    if (value != isSinglePower)
                    {
                        // if current state is power sweep cal
                        if (CheckIfPowerSweepCal())
                        {
                            if (CheckIfCalPortDependence())
                            {
                                if (RFCal.ExistingCal.PowerSweepSetup[portNumber].IsSinglePowerOn)
                                {
                                    isSinglePower = true;
                                }
                                else
                                {
                                    isSinglePower = value;
                                }
                            }
                            else
                            {
                                if (RFCal.ExistingCal.PowerSweepSetup.AllValidPortInSinglePower &&
                                     this.Parent.CouplePwrItems)
                                {
                                    isSinglePower = true;
                                }
                                else
                                {
                                    isSinglePower = value;
                                }
                            }
                        }
                        else
                        {

                            isSinglePower = value;
                        }


                        ((Channel)SysCtrl.ChannelCollection[ActionClass.ChannelNumber]).UpdateHorizontalSweepType();
                        AssignParentsLastModifiedPort();
                    }
                }
                catch (VNAArgumentException wrapEx)
                {
                    throw wrapEx;
                }
                finally
                {
                    // Everything in finally runs on every assignment, including an unchanged
                    // value: clients hear the mode and the matching target power, and the full
                    // sweep restart with data point attributes is flagged.
                    parent.InformClientOfSinglePowerMode(new PortRelatedParamEventArgs<bool>(
                        isSinglePower, ActionClass.ChannelNumber, ActionClass.AppName, portNumber));
                    if (isSinglePower)
                    {
                        parent.InformClientOfLCTargetStartPower(
                            new PortRelatedParamEventArgs<float>(EffSinglePowerValue,
                            ActionClass.ChannelNumber, ActionClass.AppName, portNumber));
                    }
                    else
                    {
                        parent.InformClientOfLCTargetStartPower(
                            new PortRelatedParamEventArgs<float>(EffStartPower,
                            ActionClass.ChannelNumber, ActionClass.AppName, portNumber));
                    }

                    // SendPowerList is raised as a flag here, although only the power-list and
                    // index stale fields are set directly.
                    ActionClass.ActionFlag.SetOn(ActionBitField.Flag.UpdatePowerList
                        | ActionBitField.Flag.SendStopSweep
                        | ActionBitField.Flag.SendStartSweep
                        | ActionBitField.Flag.SendPowerList
                        | ActionBitField.Flag.SendPowerIndex
                        | ActionBitField.Flag.ClearDataBuffer
                        | ActionBitField.Flag.ReconfigureDataBuffer
                        | ActionBitField.Flag.SendDataPointAttributes);
                    updatePowerList = true;
                    needToSendPowerIndex = true;
                    ActionClass.ResetChannelInSyncWithDSP();
                    ActionClass.SettingChanges();
                }
            }
        }

        /// <summary>
        /// Validated offset feeds every effective power, so clients are told both the new offset
        /// and the refreshed linear-cal target.
        /// </summary>
        public float PowerOffset
        {
            get { return powerOffset; }

            set
            {
                float temp = 0f;

                try
                {
                    PowerOffsetValidator.Validate(value, ref temp);
                }
                catch (VNAArgumentException wrapEx)
                {
                    throw wrapEx;
                }
                finally
                {
                    powerOffset = temp;

                    // Under a port-dependent high-power cal the calibrator's corrected status is
                    // set again, since the offset has changed.
                    if (CheckIfCalPortDependence())
                        ((RFCalibrator)RFCal).SetCalCorrectedStatus();

                    if (IsSinglePowerOn)
                    {
                        parent.InformClientOfLCTargetStartPower(
                            new PortRelatedParamEventArgs<float>(EffSinglePowerValue,
                            ActionClass.ChannelNumber, ActionClass.AppName, portNumber));
                    }
                    else
                    {
                        parent.InformClientOfLCTargetStartPower(
                            new PortRelatedParamEventArgs<float>(EffStartPower,
                            ActionClass.ChannelNumber, ActionClass.AppName, portNumber));
                    }
                    parent.InformClientOfPowerOffset(
                        new PortRelatedParamEventArgs<float>(powerOffset,
                        ActionClass.ChannelNumber, ActionClass.AppName, portNumber));

                    ActionClass.ActionFlag.SetOn(PowerOffsetValidator.ValidationSpec.ActionNeeded);
                    ActionClass.SettingChanges();
                    // Commits at once, as the start and stop setters do.
                    CallInstantCommit();
                }
            }
        }

        /// <summary>
        /// Taken from the system port with this port's number; its RefAttenuator is subtracted in
        /// every effective power.
        /// </summary>
        public IAttenuation Attenuation
        {
            get { return SysCtrl.SystemPortCollection[portNumber].Attenuation; }
        }

        /// <summary>
        /// Internal update without validation, snapping or notification; it marks all three lists
        /// stale only on a change.
        /// </summary>
        internal void SetSinglePowerValue(float val)
        {
            if (val != singlePower)
            {
                singlePower = val;
                updatePowerList = true;
                needToSendPowerIndex = true;
                needToSendPowerList = true;
            }

        }

        /// <summary>
        /// Under a high-power cal, a valid port with all valid ports single-power takes the cal's
        /// value, and coupled items otherwise keep the current value. In every other case the value
        /// is validated and then snapped to the nearest pwrList point between start and stop.
        /// </summary>
        public float SinglePowerValue
        {
            get { return singlePower; }
            set
            {
                float temp = 0f;
                try
                {
                    if (CheckIfPowerSweepCal())
                    {
                        if (CheckIfCalPortDependence() && RFCal.ExistingCal.PowerSweepSetup.AllValidPortInSinglePower)
                        {
                            // ok just to enure the value is correct
                            temp = RFCal.ExistingCal.PowerSweepSetup[portNumber].SinglePowerValue;
                        }
                        else if (RFCal.ExistingCal.PowerSweepSetup.AllValidPortInSinglePower &&
                                this.Parent.CouplePwrItems)
                        {
                            temp = singlePower;
                        }
                        else
                        {
                            SinglePowerValidator.Validate(value, ref temp);
                            temp = FindClosestSinglePowerVal(temp);
                        }
                    }
                    else
                    {
                        SinglePowerValidator.Validate(value, ref temp);
                        temp = FindClosestSinglePowerVal(temp);
                    }
                }
                catch (VNAArgumentException wrapEx)
                {
                    throw wrapEx;
                }
                finally
                {
                    // Flags and stale marks only on a real change, but clients always receive the
                    // resulting value.
                    if (temp != singlePower)
                    {
                        singlePower = temp;
                        AssignParentsLastModifiedPort();
                        updatePowerList = true;
                        needToSendPowerIndex = true;
                        needToSendPowerList = true;
                        ActionClass.ActionFlag.SetOn(StartPowerValidator.ValidationSpec.ActionNeeded);
                        ActionClass.SettingChanges();
                    }

                    parent.InformClientOfSinglePowerValue(
                        new PortRelatedParamEventArgs<float>(singlePower,
                        ActionClass.ChannelNumber, ActionClass.AppName, portNumber));

                    if (IsSinglePowerOn)
                    {
                        parent.InformClientOfLCTargetStartPower(
                            new PortRelatedParamEventArgs<float>(EffSinglePowerValue,
                            ActionClass.ChannelNumber, ActionClass.AppName, portNumber));
                    }
                }
            }
        }

        /// <summary>
        /// The getter has a side effect: a stored on state whose cal info reports no cal is
        /// switched off for good.
        /// </summary>
        public bool IsLinearCalOn
        {
            get
            {
                if (isLinearCalOn && LinearPowerCal != null && LinearPowerCal.CalInfo != null && LinearPowerCal.CalInfo.CalExist == false)
                {
                    isLinearCalOn = false;
                }

                if (CheckActionClassValid())
                {
                    // Outside both power-sweep modes it reports false but keeps the stored field,
                    // so returning to power-sweep mode shows the cal as on again.
                    if (!this.ActionClass.ChannelComponents.ApplicationConfiguration.IsPowerSweepMode && !this.ActionClass.ChannelComponents.ApplicationConfiguration.IsPowerSweepSweptFreq)
                    {
                        return false;
                    }
                    else
                    {
                        return isLinearCalOn;
                    }
                }
                return isLinearCalOn;
            }
            // Turning the cal on requires a power-sweep mode and an existing cal; otherwise it
            // throws after logging. Turning it off always succeeds. The model decides which flags
            // follow the change.
            set
            {
                try
                {
                    if (isLinearCalOn != value)
                    {
                        if (value)
                        {
                            if (!this.ActionClass.ChannelComponents.ApplicationConfiguration.IsPowerSweepMode &&
                                !this.ActionClass.ChannelComponents.ApplicationConfiguration.IsPowerSweepSweptFreq)
                            {
                                throw new VNAArgumentException(
                                    ExceptionEnum.BadArgument,
                                    "Power sweep power cal not allowed in this frequency sweep mode",
                                    "Bad Parameter");
                            }

                            if (LinearPowerCal.CalInfo.CalExist == false)
                            {
                                isLinearCalOn = false;
                                ChannelComponents.InformClientOfDisplayMessage(ActionClass.ChannelNumber.ToString() + ": There is no calibration to applied.", DisplayInfoType.Message);
                                throw new VNAArgumentException(ExceptionEnum.MTLinearCalMissing, "There is no calibration.", "No Calibration.");
                            }
                        }
                        isLinearCalOn = value;
                        if (SysCtrl.NIVNAModel == NIVNAModel.NAHO)
                        {
                            ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPChannelMeasConfig);
                        }
                        else if (SysCtrl.NIVNAModel == NIVNAModel.NIVNA)
                        {
                            ActionClass.ActionFlag.SetOn(ActionBitField.Flag.SendStopSweep
                                | ActionBitField.Flag.SendStartSweep
                                | ActionBitField.Flag.SendLinearCalCoefficient
                                | ActionBitField.Flag.SendMeasurementConfig);
                        }
                        ActionClass.SettingChanges();
                    }
                }
                catch (VNAArgumentException wrapEx)
                {
                    MtELWrapper.WriteErrorToEventLog(string.Format("Exception in PowerSweepPortPower.IsLinearCal: {0}", wrapEx));
                    throw wrapEx;
                }
                finally
                {
                    // In finally, so clients hear the resulting state even after a rejected
                    // request.
                    Parent.InformClientOfPortLinearCalChange(
                        new PortRelatedParamEventArgs<bool>(isLinearCalOn,
                            ActionClass.ChannelNumber, ActionClass.AppName, portNumber));
                }
            }
        }

        /// <summary>
        /// Guards the getter so a port without an action class or application configuration still
        /// answers from the stored field.
        /// </summary>
        private bool CheckActionClassValid()
        {
            bool rtn = false;
            if (ActionClass != null &&
                ActionClass.ChannelComponents != null &&
                this.ActionClass.ChannelComponents.ApplicationConfiguration != null)
            {
                rtn = true;
            }
            return rtn;
        }

        public ILinearPowerCalibration LinearPowerCal
        {
            get { return linearPowerCal; }
            set { linearPowerCal = value; }
        }

        public PortNumberEnum PortNum
        {
            get { return portNumber; }
        }


        /// <summary>
        /// With linear cal on, models other than NIVNA report 0. NIVNA subtracts the reference
        /// attenuator and adds the cal's stored offset rather than this port's offset, e.g. start
        /// -10, attenuator 10, cal offset 2 gives -18.
        /// </summary>
        private float GetEffStartPowerLC()
        {
            float rtn = startPower;

            try
            {
                if (IsLinearCalOn)
                {
                    rtn = 0f;
                    if (SysCtrl.NIVNAModel == NIVNAModel.NIVNA)
                    {
                        ILPCCalData lpcData = ((LinearPowerCal)linearPowerCal).loadDataForEffectivePower();
                        rtn = startPower - Attenuation.RefAttenuator + lpcData.PowerOffset;
                    }
                }
            }
            catch (VNAArgumentException wrapEx)
            {
                throw wrapEx;
            }
            return rtn;
        }

        /// <summary>
        /// Same rule as the start version, applied to stop.
        /// </summary>
        private float GetEffStopPowerLC()
        {
            float rtn = stopPower;

            try
            {
                if (IsLinearCalOn)
                {
                    rtn = 0f;
                    if (SysCtrl.NIVNAModel == NIVNAModel.NIVNA)
                    {
                        ILPCCalData lpcData = ((LinearPowerCal)linearPowerCal).loadDataForEffectivePower();
                        rtn = stopPower - Attenuation.RefAttenuator + lpcData.PowerOffset;
                    }
                }
            }
            catch (VNAArgumentException wrapEx)
            {
                throw wrapEx;
            }
            return rtn;
        }

        /// <summary>
        /// Shifts the cal's target start by how far single power, attenuator and offset differ from
        /// the cal's values. E.g. target -5, cal start -10, single -8, attenuator 20, cal source
        /// attenuation 10, offset 1, cal offset 0 gives -5 + 2 - 10 + 1 = -12.
        /// </summary>
        private float GetEffSinglePowerLC()
        {
            float rtn = singlePower;

            try
            {
                if (IsLinearCalOn)
                {
                    rtn = 0f;
                    if (SysCtrl.NIVNAModel == NIVNAModel.NIVNA)
                    {
                        ILPCCalData lpcData = ((LinearPowerCal)linearPowerCal).loadDataForEffectivePower();

                        rtn = lpcData.TargetStartPwr + (singlePower - lpcData.StartPower)
                            - (Attenuation.RefAttenuator - lpcData.SourceAtten) + (PowerOffset - lpcData.PowerOffset);
                    }
                }
            }
            catch (VNAArgumentException wrapEx)
            {
                throw wrapEx;
            }
            return rtn;
        }

        /// <summary>
        /// Effective power is the set power minus the reference attenuator plus the port offset,
        /// e.g. -10 - 10 + 3 = -17.
        /// </summary>
        private float GetEffPower(float pwrStart)
        {
            float rtn = pwrStart;
            rtn = pwrStart - Attenuation.RefAttenuator + powerOffset;
            return rtn;
        }

        /// <summary>
        /// Takes the attenuator as an argument so list building reads it once for all points.
        /// </summary>
        private float GetEffPower(float pwrStart, float refAttenuator)
        {
            float rtn = pwrStart;
            rtn = pwrStart - refAttenuator + powerOffset;
            return rtn;
        }

        /// <summary>
        /// Reading IsLinearCalOn here can switch the stored cal state off, as described in its
        /// getter.
        /// </summary>
        public float EffStartPower
        {
            get
            {
                if (IsLinearCalOn)
                {
                    return GetEffStartPowerLC();
                }
                return GetEffPower(startPower);
            }
        }

        public float EffStopPower
        {
            get
            {
                if (IsLinearCalOn)
                {
                    return GetEffStopPowerLC();
                }
                return GetEffPower(stopPower);
            }
        }

        public float EffSinglePowerValue
        {
            get
            {
                if (IsLinearCalOn)
                {
                    return GetEffSinglePowerLC();
                }
                return GetEffPower(singlePower);
            }
        }

        /// <summary>
        /// Builds the list even while it is stale, unlike EffPowerListDisplay.
        /// </summary>
        internal List<float> EffPowerList
        {
            get
            {
                List<float> ans = null;
                GetEffPowerList(out ans);
                return ans;
            }
        }

        /// <summary>
        /// Throws NotReady while a rebuild is pending. Other exceptions are logged and null is
        /// returned.
        /// </summary>
        public List<float> EffPowerListDisplay
        {
            get
            {
                List<float> ans = null;
                try
                {
                    if (updatePowerList)
                    {
                        throw new VNAArgumentException(ExceptionEnum.NotReady, "Not Ready", "Invalid PowerList");
                    }
                    GetEffPowerList(out ans);
                }
                catch (VNAArgumentException vnaEx)
                {
                    throw vnaEx;
                }
                catch (Exception e1)
                {
                    // error trap!
                    MtELWrapper.WriteErrorToEventLog("Exception caught in EffPowerListDisplay.", e1);
                }
                return ans;
            }
        }

        /// <summary>
        /// Single-power mode gives numPoints copies of the effective single power. Sweep mode takes
        /// the larger of numPoints and index-list size minus one, mapping each index to an
        /// effective power. Either way 9999 is appended, so the result has one more entry than the
        /// point count.
        /// </summary>
        private void GetEffPowerList(out List<float> temp)
        {
            temp = new List<float>(numPoints + 1);

            if (isSinglePower)
            {
                for (int i = 0; i < numPoints; i++)
                {
                    float temp2 = EffSinglePowerValue;
                    temp.Add(temp2);
                }
            }
            else
            {
                int length = numPoints;
                if (PowerIndexList.Count - 1 > length)
                    length = PowerIndexList.Count - 1;

                // Read once so every point uses the same attenuator.
                float refAtt = Attenuation.RefAttenuator;
                for (int i = 0; i < length; i++)
                {
                    float temp2 = GetEffPower(pwrList[PowerIndexList[i]], refAtt);
                    temp.Add(temp2);
                }
            }
            temp.Add(9999f);
        }

        /// <summary>
        /// Fills pwrList from start, stop and step, passing numPoints as both point counts.
        /// </summary>
        internal void GenerateNormalDataPowerList()
        {
            ActionHelper.CalculatePositionalList(numPoints, numPoints, startPower, stopPower, stepSize, pwrList);
        }

        /// <summary>
        /// Overwrites existing entries from start by step, e.g. -20 and 0.5 give -20, -19.5, -19.
        /// pwrList must already hold numPoints entries.
        /// </summary>
        internal void GenerateSingleDataPowerList()
        {
            short i;
            float tempPower = startPower;

            for (i = 0; i < numPoints; i++)
            {
                pwrList[i] = tempPower;
                tempPower += stepSize;
            }
        }

        /// <summary>
        /// During system initialization the proposal is returned unchanged. A list of two or fewer
        /// entries gives its first entry; otherwise the nearest point between the positions of
        /// start and stop is chosen. Errors leave the proposal as the answer.
        /// </summary>
        internal float FindClosestSinglePowerVal(float proposedVal)
        {
            float ansCloseVal = proposedVal;
            try
            {
                if (!SysCtrl.InitializationPhase)
                {
                    if (pwrList.Count <= 2)
                    {
                        ansCloseVal = pwrList[0];
                    }
                    else
                    {
                        int startIndex = ActionHelper.FindClosestPositionalValue(startPower, pwrList, numPoints);
                        int stopIndex = ActionHelper.FindClosestPositionalValue(stopPower, pwrList, numPoints);
                        ansCloseVal = pwrList[ActionHelper.FindClosestPositionalValue(proposedVal, pwrList, startIndex, stopIndex + 1)];
                    }
                }
            }
            catch (VNAArgumentException)
            {
            }
            catch (Exception e1)
            {
                // error trap!
                MtELWrapper.WriteErrorToEventLog("Exception caught in GeneratePowerList.", e1);
            }
            return ansCloseVal;
        }

        /// <summary>
        /// The helper may change stepSize and the computed point count through its ref arguments,
        /// and clients hear a changed step. Both lists are then sized to numPoints + 1, the points
        /// are recomputed unless single mode already spans start to stop, single power is snapped
        /// to the list, and the index list is built.
        /// </summary>
        internal void GenerateNormalPowerList()
        {
            // sweep step size may change
            float tempStepSize = stepSize;

            int initialNum = numPoints;
            int actualNumPoints = numPoints;
            float tempStart = startPower;
            float tempStop = stopPower;
            int computedNumPoints = numPoints;

            // numPoints - 1 is passed as the number of intervals between start and stop.
            ActionHelper.FindStepSize(tempStart, tempStop, initialNum - 1, ref computedNumPoints,
                                     ref stepSize);

            if (stepSize != tempStepSize)
            {
                parent.InformClientOfRangeChangeRelatedItems(new PowerSweepEventArgs(
                        portNumber, startPower, stopPower,
                        EffStartPower, EffStopPower,
                        stepSize, ActionClass.ChannelNumber, ActionClass.AppName));
            }
            // One slot more than the point count for each list.
            HelperFunctions.ComputeNewListSize<float>(numPoints + 1, pwrList, 1f);
            HelperFunctions.ComputeNewListSize<int>(numPoints + 1, pwrIndexList, 0);
                        
            bool isCalculatePositionalList = true;
            
            // In single-power mode an existing list whose first and last points already match
            // start and stop is kept as is.
            if (IsSinglePowerOn && tempStart == pwrList[0] && tempStop == pwrList[actualNumPoints-1])
            {
                isCalculatePositionalList = false;
            }

            if (isCalculatePositionalList)
            {
                ActionHelper.CalculatePositionalList(computedNumPoints, actualNumPoints, tempStart, tempStop, stepSize, pwrList);
            }

            try
            {
                // Snaps singlePower to the nearest list point between start and stop. It goes
                // through the SinglePowerValue setter, so flags, cal rules and notifications
                // apply.
                int singlePowerStart = ActionHelper.FindClosestPositionalValue(tempStart, pwrList, actualNumPoints);
                int singlePowerStop = ActionHelper.FindClosestPositionalValue(tempStop, pwrList, actualNumPoints);
                float singlePowerCorrectVal = pwrList[ActionHelper.FindClosestPositionalValue(singlePower, pwrList, singlePowerStart, singlePowerStop + 1)];
                if (singlePowerCorrectVal != singlePower) SinglePowerValue = singlePowerCorrectVal;
            }
            catch (VNAArgumentException) { }
            catch (Exception e1)
            {
                // error trap!
                MtELWrapper.WriteErrorToEventLog("Exception caught in GeneratePowerList.", e1);
            }
            // Uses the original point count, not the count the step helper may have computed.
            ActionHelper.CalculatePwrIndex(initialNum, pwrList, pwrIndexList,
                IsSinglePowerOn, SinglePowerValue);
        }

        private IRFCalibrator RFCal
        {
            get { return ActionClass.ChannelComponents.TrCalibrator; }
        }

        private IRFPowerSweepPort RFCalPowerPort
        {
            get { return RFCal.ExistingCal.PowerSweepSetup[portNumber]; }
        }

        /// <summary>
        /// Runs only while the lists are stale. pwrList takes the calibration's powers in the order
        /// given by the cal's index list, followed by 9999. Start and stop come from the parent's
        /// cal start and stop indices, and index entries are taken every calDensity cal points.
        /// </summary>
        internal void GenerateRFCalPowerList()
        {
            if (updatePowerList)
            {
                bool actionChanged = false;
                int calDensity, calNumPoints;

                IRFCalibrator rfCal = (RFCalibrator)ActionClass.ChannelComponents.TrCalibrator;
                IRFPowerSweepPortPowerCollection pwrCollection = rfCal.ExistingCal.PowerSweepSetup;
                IRFPowerSweepPort calPort = pwrCollection[portNumber];

                calNumPoints = pwrCollection.NumPoints;

                // has been recalculated in the extract algorithm
                List<int> inputIndexList = pwrCollection.CalIndexList;
                int startParamIndex, stopParamIndex;

                List<float> inputPwrList = calPort.PowerList;
                List<int> inputPwrIndexList = calPort.PowerIndexList;
                startParamIndex = stopParamIndex = 0;
                calNumPoints = pwrCollection.NumPoints;
                calDensity = this.Parent.CalDensity;
                startParamIndex = this.Parent.CalStrtIndex;
                stopParamIndex = this.Parent.CalStopIndex;

                if (!IsSinglePowerOn)
                {
                    float inputCalStart = inputPwrList[startParamIndex];
                    float inputCalStop = inputPwrList[stopParamIndex];

                    // E.g. a cal range of -20 to 10 over 31 points with density 2 gives a step of
                    // 30 / 30 × 2 = 2.
                    stepSize = (calPort.StopPower - calPort.StartPower) / (float)(calNumPoints - 1) * calDensity;
                }
                else
                {
                    stepSize = 0f;
                }
                int tempParamIndex = startParamIndex;

                // #2 generate powerList
                HelperFunctions.ComputeNewListSize<float>(calNumPoints + 1, pwrList, 1f);
                HelperFunctions.ComputeNewListSize<int>(numPoints + 1, pwrIndexList, 0);
                for (int i = 0; i < calNumPoints; i++)
                {

                    // Each cal sweep point i maps through the cal's index list to a power in the
                    // cal's list.
                    pwrList[i] = inputPwrList[inputPwrIndexList[i]];

                }
                pwrList[calNumPoints] = 9999f;

                #region fixinSinglePower
                try
                {
                    // Sets the field directly instead of the property, so snapping here sends no
                    // notification and raises no flags.
                    float closestSinglePw = pwrList[ActionHelper.FindClosestPositionalValue(singlePower, pwrList, startParamIndex, stopParamIndex + 1)];
                    if (closestSinglePw != singlePower) singlePower = closestSinglePw;
                }
                catch (VNAArgumentException)
                {
                }
                #endregion

                #region pwrIndexList

                int j = 0;

                if (!IsSinglePowerOn)
                {
                    j = 0;

                    while (tempParamIndex <= stopParamIndex)
                    {
                        pwrIndexList[j] = inputPwrIndexList[tempParamIndex];

                        tempParamIndex += calDensity;
                        j++;
                    }
                    // Start and stop are moved onto the list points at the cal indices; clients
                    // are told below if either moved.
                    if (pwrList[startParamIndex] != startPower)
                    {
                        startPower = pwrList[startParamIndex];
                        actionChanged = true;
                    }
                    if (pwrList[stopParamIndex] != stopPower)
                    {
                        stopPower = pwrList[stopParamIndex];
                        actionChanged = true;
                    }
                    if (j < 2) j = 2;
                    // The last written entry becomes the stop index itself. With start 0, stop 10
                    // and density 3, positions 0 to 3 take cal entries 0, 3, 6 and 9, then
                    // position 3 is overwritten with 10. Raising j to 2 means a one-point range
                    // still writes stop at position 1.
                    pwrIndexList[j - 1] = stopParamIndex;
                }
                else
                {
                    // In single mode all numPoints index entries point at the list position
                    // nearest singlePower.
                    int singlePowerIndex = ActionHelper.FindClosestPositionalValue(singlePower, pwrList, numPoints);

                    // all of index are point to the same index 
                    j = 0;
                    while (j < numPoints)
                    {
                        pwrIndexList[j] = singlePowerIndex;

                        j++;
                    }
                }
                #endregion

                if (actionChanged)
                {
                    parent.InformClientOfRangeChangeRelatedItems(new PowerSweepEventArgs(
                        portNumber, startPower, stopPower,
                        EffStartPower, EffStopPower,
                        stepSize, ActionClass.ChannelNumber, ActionClass.AppName));
                }

                // Cleared only inside the stale branch; a call while the lists are current does
                // nothing.
                updatePowerList = false;
            }
        }

        /// <summary>
        /// True only when calibration is on, the cal sweep type is HighPower and this port's setup
        /// is valid in it.
        /// </summary>
        private bool CheckIfCalPortDependence()
        {
            bool rtn = false;

            if (!RFCal.CalStatus)
            {
                rtn = false;
            }
            else if (RFCal.ExistingCal.CalSweepType != SweepTypeEnum.HighPower)
            {
                rtn = false;
            }
            else if (RFCalPowerPort.ValidForCal)
            {
                rtn = true;
            }
            return rtn;
        }

        /// <summary>
        /// Same test without the port check, so it is true for a high-power cal whether or not this
        /// port took part.
        /// </summary>
        private bool CheckIfPowerSweepCal()
        {
            bool rtn = true;

            if (!RFCal.CalStatus)
            {
                rtn = false;
            }
            else if (RFCal.ExistingCal.CalSweepType != SweepTypeEnum.HighPower)
            {
                rtn = false;
            }

            return rtn;
        }

        /// <summary>
        /// An exact range copies the cal's ends. Otherwise the range is only narrowed into the
        /// cal's: current -30 to 10 against a cal of -20 to 5 becomes -20 to 5, while -10 to 0 is
        /// kept. Offset and single-power settings are always copied.
        /// </summary>
        internal void AssignCalibrationPort(IRFPowerSweepPort calPort, bool exactRange)
        {
            if (exactRange)
            {
                startPower = calPort.StartPower;
                stopPower = calPort.StopPower;
            }
            else
            {
                if (startPower < calPort.StartPower)
                {
                    startPower = calPort.StartPower;
                }
                if (stopPower > calPort.StopPower)
                {
                    stopPower = calPort.StopPower;
                }
            }

            powerOffset = calPort.PowerOffset;

            isSinglePower = calPort.IsSinglePowerOn;
            singlePower = calPort.SinglePowerValue;

            updatePowerList = true;
            NeedToSendPowerIndex = true;
            NeedToSendPowerList = true;
            // Both validators' flags are raised, because range and offset changed together.
            ActionClass.ActionFlag.SetOn(StartPowerValidator.ValidationSpec.ActionNeeded |
                                         PowerOffsetValidator.ValidationSpec.ActionNeeded);
            ActionClass.ResetChannelInSyncWithDSP();
            ActionClass.SettingChanges();

            parent.InformClientOfRangeChangeRelatedItems(new PowerSweepEventArgs(
                                    portNumber, startPower, stopPower,
                                    EffStartPower, EffStopPower,
                                    stepSize, ActionClass.ChannelNumber, ActionClass.AppName));
        }

        /// <summary>
        /// A port-dependent high-power cal copies the cal's lists. In RF cal state with one point,
        /// only the first index entry is pointed at the power nearest singlePower and pwrList is
        /// left as it is. Every other case computes the lists from the range.
        /// </summary>
        internal void GeneratePowerList()
        {
            if (updatePowerList)
            {
                if (CheckIfCalPortDependence())
                {
                    GenerateRFCalPowerList();
                }
                else if (RFCal != null)
                {
                    if (RFCal.InRFCalState && numPoints == 1)
                    {
                        int singlePowerIndex = ActionHelper.FindClosestPositionalValue(singlePower, pwrList, 0, PowerList.Count - 1);
                        HelperFunctions.ComputeNewListSize<int>(numPoints + 1, pwrIndexList, 0);
                        pwrIndexList[0] = singlePowerIndex;
                    }
                    else
                    {
                        GenerateNormalPowerList();
                    }
                }
                else
                {
                    GenerateNormalPowerList();
                }
                // Cleared after every branch; the RF-cal branch clears it too.
                updatePowerList = false;
            }
        }

        #endregion
    }
}
