/*
 * Tracks one channel's sweep hold mode (Continue, Hold or SingleSweep) and turns mode changes into
 * hold settings and action flags on the channel's active action class, committed with
 * SettingChanges. Single sweep works as a state machine: entering SingleSweep subscribes to the
 * final-data end-of-sweep event and clears StartCounting, which subscribes to the sweep-restart
 * event. The restart sets StartCounting, and the next end of sweep then stops the sweep and sets
 * Hold, which unsubscribes again. Flag sets differ by NIVNAModel value, and each mode change is
 * announced through HoldFunctionEvent with the channel number.
 */
using System;
using System.Runtime.Serialization;

namespace VallaLio.Impl.Sweep
{
    [Serializable]
    internal class Hold : MTObjectsWithSystemControl, ObneTec.Sweep.IHold, ISerializable
    {
        ObneTec.MTEnum.HoldFunctionEnum function;
        ObneTec.MTEnum.ChannelEnum chanNum;
        
        #region Load and Save functions

        private event EventHandler holdFunctionChanged;
        public event EventHandler HoldFunctionEvent
        {
            add
            {
                holdFunctionChanged += value;
            }
            remove
            {
                holdFunctionChanged -= value;
            }
        }
        /// <summary>
        /// Cached once a non-null interface is obtained. If the factory returns null, the lookup is
        /// repeated on the next access, and every caller checks for null.
        /// </summary>
        Mobius_USB_Interface.IMobius m_mobius2;
        private Mobius_USB_Interface.IMobius mobius2
        {
            get
            {
                if (m_mobius2 == null)
                    m_mobius2 = SysCtrl.HamClass.HamFactory.GetDifClass().GetDataFilter();
                return m_mobius2;
            }
        }
        public Hold(ObneTec.MTEnum.ChannelEnum chanNum, ObneTec.ISystemControl sysCtrl)
            : base(sysCtrl)
        {
            this.chanNum = chanNum;
        }

        private Hold(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            try
            {
                // Function is restored through its setter before chanNum is read. This works
                // because GetObjectData never stores SingleSweep, so the setter only clears
                // end-sweep listening, which is already off, and never reaches ActionClass, which
                // needs chanNum. No handler is subscribed yet, so no event is raised.
                this.Function = (ObneTec.MTEnum.HoldFunctionEnum)
                    info.GetValue("Function", typeof(ObneTec.MTEnum.HoldFunctionEnum));
                chanNum = (ObneTec.MTEnum.ChannelEnum)
                    info.GetValue("ChanNum", typeof(ObneTec.MTEnum.ChannelEnum));
            }
            catch (Exception err)
            {
                // Failures are logged and rethrown so the caller still sees the exception.
                MtELWrapper.WriteErrorToEventLog(err.Message);
                throw;
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                base.GetObjectData(info, context);
                // A channel in single-sweep mode is saved as Continue. The field is assigned
                // directly, bypassing the setter, so no event is raised and the end-sweep
                // subscription is left as it is.
                if (this.function == ObneTec.MTEnum.HoldFunctionEnum.SingleSweep)
                    this.function = ObneTec.MTEnum.HoldFunctionEnum.Continue;
                info.AddValue("Function", this.Function);
                info.AddValue("ChanNum", this.chanNum);
            }
            catch (Exception)
            {
            }
        }

        internal void InitializeFromClone(ObneTec.Sweep.IHold clone)
        {
            // During recall the hardware is driven as well. A recalled Hold or SingleSweep both
            // end up in HoldChannel, so a single sweep is not re-armed, and Continue goes through
            // ContinueChannel. Outside recall only Function is set, which updates listeners and
            // raises the event but sends no action flags.
            if (SysCtrl.InRecallState)
            {
                switch (clone.Function)
                {
                    case ObneTec.MTEnum.HoldFunctionEnum.Hold:
                    case ObneTec.MTEnum.HoldFunctionEnum.SingleSweep:
                        this.HoldChannel();
                        break;
                    case ObneTec.MTEnum.HoldFunctionEnum.Continue:
                        this.ContinueChannel();
                        break;
                    default:
                        break;
                }
            }
            else
                this.Function = clone.Function;
        }

        #endregion

        internal void SetToDefault()
        {
            // Function is set to Continue first, so ContinueChannel then takes its else branch: it
            // raises HoldFunctionEvent again and sends no unhold flags.
            Function = ObneTec.MTEnum.HoldFunctionEnum.Continue;
            ContinueChannel();
        }

        #region Properties
        bool listenToStartEvent = false;

        bool ListenToStartEvent
        {
            get { return listenToStartEvent; }
            set
            {
                // Subscription happens only on a false-to-true transition and removal only on a
                // true-to-false transition, so repeated assignments never add a second handler.
                // Before subscribing, the channel is reset into sync with the DSP.
                if (value)
                {
                    if (!listenToStartEvent)
                    {
                        this.ActionClass.ResetChannelInSyncWithDSP();
                        this.ActionClass.ChannelComponents.PostProcessingParam.SweepRestartEvent += new EventHandler(PostProcessingParam_SweepRestartEvent);
                    }
                }
                else
                {
                    if (listenToStartEvent)
                    {
                        // Removing a new delegate instance works because delegates compare equal
                        // when they have the same target and method.
                        this.ActionClass.ChannelComponents.PostProcessingParam.SweepRestartEvent -= new EventHandler(PostProcessingParam_SweepRestartEvent);
                    }
                }
                listenToStartEvent = value;
            }
        }

        private VallaLio.Impl.IIApplicationAccessPoint ChannelComponents
        {
            get
            {
                return this.ActionClass.ChannelComponents;
            }
        }

        void PostProcessingParam_SynchronizeDisplayEvent(object sender, EventArgs e)
        {
            this.StartCounting = true;
        }

        bool listenToEndSweepEvent = false;

        public bool ListenToEndSweepEvent
        {
            get { return listenToEndSweepEvent; }
            set
            {
                if (value)
                {
                    // Guarded the same way as ListenToStartEvent, so this property attaches the
                    // end-of-sweep handler at most once.
                    if (!listenToEndSweepEvent)
                    {
                        if (SysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.E8361A ||
                            SysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.None)
                            this.ActionClass.ChannelComponents.PostProcessingParam.FinalDataEndSweepEvent += new EventHandler(PostProcessingParam_FinalDataEndSweepEvent);
                        else
                            this.ActionClass.ChannelComponents.PostProcessingParam.FinalDataEndSweepEvent += new EventHandler(PostProcessingParam_FinalDataEndSweepEvent);
                    }
                }
                else
                {
                    if (listenToEndSweepEvent)
                    {
                        if (SysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.E8361A ||
                            SysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.None)
                            this.ActionClass.ChannelComponents.PostProcessingParam.FinalDataEndSweepEvent -= new EventHandler(PostProcessingParam_FinalDataEndSweepEvent);
                        else
                            this.ActionClass.ChannelComponents.PostProcessingParam.FinalDataEndSweepEvent -= new EventHandler(PostProcessingParam_FinalDataEndSweepEvent);
                    }
                }
                listenToEndSweepEvent = value;
            }
        }

        bool startCounting = false;

        bool StartCounting
        {
            get { return startCounting; }
            set
            {
                startCounting = value;
                // Clearing StartCounting arms the wait for a sweep restart. Setting it stops
                // listening, so only the first restart after arming counts.
                if (!value)
                    this.ListenToStartEvent = true;
                else
                    this.ListenToStartEvent = false;
            }
        }

        void PostProcessingParam_SweepRestartEvent(object sender, EventArgs e)
        {
            // Fires on sweep restart. Once it has fired, the next final-data end of sweep in
            // SingleSweep mode completes the single sweep.
            this.StartCounting = true;
        }


        #endregion
        internal VallaLio.Impl.ActionClass.IIActionClass ActionClass
        {
            get
            {
                // Looked up on every access, so it follows whichever application action object is
                // currently active for this channel.
                return SysCtrl.ActionCollectionInstance[this.chanNum].ActiveAppActionObj;
            }
        }

        public ObneTec.MTEnum.HoldFunctionEnum Function
        {
            get
            {
                return function;
            }
            set
            {
                function = value;
                // Assigning SingleSweep, even when already in it, resets StartCounting, so an end
                // of sweep that arrives before the next restart is ignored. Any other mode
                // detaches the end-of-sweep handler.
                if (value == ObneTec.MTEnum.HoldFunctionEnum.SingleSweep)
                {
                    this.ListenToEndSweepEvent = true;
                    this.StartCounting = false;
                }
                else
                    this.ListenToEndSweepEvent = false;
                // Raised on every assignment, including an unchanged value, with the mode, this
                // channel and the Actual application.
                if (holdFunctionChanged != null)
                    holdFunctionChanged(this, new ObneTec.ThreeParamEventArgs<ObneTec.MTEnum.HoldFunctionEnum>(Function, chanNum, ObneTec.MTEnum.ApplicationEnum.Actual));
            }
        }

        void PostProcessingParam_ChEndSweepEvent(object sender, EventArgs e)
        {
            if (StartCounting == true)
                if (this.Function == ObneTec.MTEnum.HoldFunctionEnum.SingleSweep)
                {
                    if (SysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.E8361A ||
                        SysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.None)
                    {
                        if (this.mobius2 != null) this.mobius2.HoldSweepState = Mobius_USB_Interface.HoldState.Off;
                    }
                    this.Function = ObneTec.MTEnum.HoldFunctionEnum.Hold;
                }
        }

        void PostProcessingParam_FinalDataEndSweepEvent(object sender, EventArgs e)
        {
            // Acts only after a restart has been seen while still in SingleSweep. For E8361A or
            // None models, the hold is switched off and the sweep stopped on the interface when
            // one is available. Function then becomes Hold, which detaches this handler.
            if (StartCounting == true)
                if (this.Function == ObneTec.MTEnum.HoldFunctionEnum.SingleSweep)
                {
                    if (SysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.E8361A ||
                        SysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.None)
                    {
                        if (this.mobius2 != null)
                        {
                            this.mobius2.HoldSweepState = Mobius_USB_Interface.HoldState.Off;
                            this.mobius2.StopSweep();
                        }
                    }
                    this.Function = ObneTec.MTEnum.HoldFunctionEnum.Hold;
                }
        }

        public void RestartSweep()
        {
            #region bug-fix delay switching down rf port

            // Waits first on the system-wide action class and then on the channel's, each only if
            // one of its local actions is on and it reports busy. WaitOne blocks the calling
            // thread until the busy handle is signaled.
            VallaLio.Impl.ActionClass.IIActionClass btnActionClass = SysCtrl.ActionClass;
            if (btnActionClass.LocalAction.AnyOn() && btnActionClass.BusyObject.IsBusy)
                btnActionClass.BusyObject.Busy.WaitOne();
            if (this.ActionClass.LocalAction.AnyOn() && this.ActionClass.BusyObject.IsBusy)
                this.ActionClass.BusyObject.Busy.WaitOne();
            if (this.mobius2 != null)
            {
                this.mobius2.SetTriggerReadyToFalse();
            }

            #endregion
            // In SingleSweep mode a restart re-arms the single sweep, which resets the restart
            // wait through the Function setter.
            if (this.Function == ObneTec.MTEnum.HoldFunctionEnum.SingleSweep)
            {
                this.SingleSweepHoldChannel();
            }
            else
            {
                this.ActionClass.UnHoldFunction = AC_ManagedDspTypes.DspConst.UNHOLD_FUNCTION.ON;
                // Flag sets by model: E8361A starts, unholds and clears the buffer; None also
                // resends the measurement config; other models only unhold and clear the buffer.
                if (SysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.E8361A)
                    this.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.SendStartSweep | VallaLio.Impl.ActionClass.ActionBitField.Flag.SendUnHoldSweep | VallaLio.Impl.ActionClass.ActionBitField.Flag.ClearDataBuffer);
                else if (SysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.None)
                    this.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.SendStartSweep | VallaLio.Impl.ActionClass.ActionBitField.Flag.SendUnHoldSweep | VallaLio.Impl.ActionClass.ActionBitField.Flag.ClearDataBuffer | VallaLio.Impl.ActionClass.ActionBitField.Flag.SendMeasurementConfig);
                else
                    this.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.SendUnHoldSweep | VallaLio.Impl.ActionClass.ActionBitField.Flag.ClearDataBuffer);
                this.ActionClass.SettingChanges();
                // Hold becomes Continue and raises the event. A channel already in Continue is
                // left untouched, so no event is raised.
                if (this.Function == ObneTec.MTEnum.HoldFunctionEnum.Hold)
                    this.Function = ObneTec.MTEnum.HoldFunctionEnum.Continue;
            }
        }

        internal void SetHoldFunctionWithoutListening(ObneTec.MTEnum.HoldFunctionEnum funct, bool dutProtection)
        {
            // The previous mode is captured before the assignment so the preset and recall branch
            // can detect a change from Hold to Continue.
            ObneTec.MTEnum.HoldFunctionEnum pass = this.Function;
            // SingleSweep is stored as Continue here, so no end-of-sweep listening is set up.
            if (funct == ObneTec.MTEnum.HoldFunctionEnum.SingleSweep)
                funct = ObneTec.MTEnum.HoldFunctionEnum.Continue;
            this.Function = funct;
            if (ListenToEndSweepEvent)
                ListenToEndSweepEvent = false;
            if (holdFunctionChanged != null)
                holdFunctionChanged(this, new ObneTec.ThreeParamEventArgs<ObneTec.MTEnum.HoldFunctionEnum>(Function, chanNum, ObneTec.MTEnum.ApplicationEnum.Actual));

            // During initialization, Hold or Continue is sent to the hardware unless dutProtection
            // is true. In preset or recall state, only a change from Hold to Continue sends an
            // unhold; for example, Hold to Hold or Continue to Continue sends nothing.
            if (SysCtrl.InitializationPhase)
            {
                if (dutProtection == false)
                {
                    if (funct == ObneTec.MTEnum.HoldFunctionEnum.Hold)
                    {
                        this.ActionClass.HoldFunction = AC_ManagedDspTypes.DspConst.HOLD_FUNCTION.OFF;
                        this.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.SendHoldSweep);
                        this.ActionClass.SettingChanges();
                    }
                    else if (funct == ObneTec.MTEnum.HoldFunctionEnum.Continue)
                    {
                        this.ActionClass.UnHoldFunction = AC_ManagedDspTypes.DspConst.UNHOLD_FUNCTION.OFF;
                        this.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.SendUnHoldSweep);
                        this.ActionClass.SettingChanges();
                    }
                }
            }
            else if (SysCtrl.IsInPresetState || SysCtrl.InRecallState)
            {
                if (funct == ObneTec.MTEnum.HoldFunctionEnum.Continue && pass == ObneTec.MTEnum.HoldFunctionEnum.Hold)
                {
                    this.ActionClass.UnHoldFunction = AC_ManagedDspTypes.DspConst.UNHOLD_FUNCTION.OFF;
                    this.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.SendUnHoldSweep);
                    this.ActionClass.SettingChanges();
                }
            }
        }

        internal void SetHoldFunction(ObneTec.MTEnum.HoldFunctionEnum func)
        {
            this.Function = func;
            // For SingleSweep, StartCounting is cleared so the single sweep completes only after
            // the next sweep restart.
            if (func == ObneTec.MTEnum.HoldFunctionEnum.SingleSweep)
            {
                this.ListenToEndSweepEvent = true;
                this.StartCounting = false;
            }
            else
                this.ListenToEndSweepEvent = false;
            if (holdFunctionChanged != null)
                holdFunctionChanged(this, new ObneTec.ThreeParamEventArgs<ObneTec.MTEnum.HoldFunctionEnum>(Function, chanNum, ObneTec.MTEnum.ApplicationEnum.Actual));
        }

        public void ContinueChannel()
        {
            // Flags are sent only when the mode actually changes. In both branches
            // HoldFunctionEvent is raised once, either by the setter or explicitly.
            if (this.Function != ObneTec.MTEnum.HoldFunctionEnum.Continue)
            {
                this.ActionClass.UnHoldFunction = AC_ManagedDspTypes.DspConst.UNHOLD_FUNCTION.OFF;
                if (SysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.E8361A ||
                    SysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.None)
                    this.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.SendStartSweep | VallaLio.Impl.ActionClass.ActionBitField.Flag.SendUnHoldSweep);
                else
                    this.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.SendUnHoldSweep);
                this.ActionClass.SettingChanges();
                this.Function = ObneTec.MTEnum.HoldFunctionEnum.Continue;
            }
            else
            {
                if (holdFunctionChanged != null)
                    holdFunctionChanged(this, new ObneTec.ThreeParamEventArgs<ObneTec.MTEnum.HoldFunctionEnum>(Function, chanNum, ObneTec.MTEnum.ApplicationEnum.Actual));
            }
        }

        public void HoldChannel()
        {            
            // Unlike ContinueChannel, this always sends the hold flags, even if the channel is
            // already held. E8361A and None models also stop the sweep.
            this.ActionClass.HoldFunction = AC_ManagedDspTypes.DspConst.HOLD_FUNCTION.OFF;
            if (SysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.E8361A ||
                SysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.None)
                this.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.SendStopSweep | VallaLio.Impl.ActionClass.ActionBitField.Flag.SendHoldSweep);
            else
                this.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.SendHoldSweep);
            this.Function = ObneTec.MTEnum.HoldFunctionEnum.Hold;
            this.ActionClass.SettingChanges();
        }

        public void SingleSweepHoldChannel()
        {
            // For E8361A one repeat sweep is requested. For None the sweep is stopped, restarted
            // and held, with a cleared buffer and a fresh measurement config. Other models get no
            // flags but still call SettingChanges. Function is set last, which arms the
            // end-of-sweep and restart listeners.
            if (this.mobius2 != null) this.mobius2.SetTriggerReadyToFalse();
            this.ActionClass.HoldFunction = AC_ManagedDspTypes.DspConst.HOLD_FUNCTION.SINGLE_SWEEP;
            if (SysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.E8361A)
                this.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.SendRepeatSweep);
            else if (SysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.None)
                this.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.SendStopSweep
                                                             | VallaLio.Impl.ActionClass.ActionBitField.Flag.SendStartSweep
                                                             | VallaLio.Impl.ActionClass.ActionBitField.Flag.SendHoldSweep
                                                             | VallaLio.Impl.ActionClass.ActionBitField.Flag.ClearDataBuffer
                                                             | VallaLio.Impl.ActionClass.ActionBitField.Flag.SendMeasurementConfig);
            this.ActionClass.SettingChanges();
            this.Function = ObneTec.MTEnum.HoldFunctionEnum.SingleSweep;
        }
    }
}
