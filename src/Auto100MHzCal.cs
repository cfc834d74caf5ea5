/*
 * Exposes the automatic 100 MHz reference calibration as a thin front end over a shared
 * HundredMHzCal parent. The parent runs the cal and owns the progress value, the completion event
 * and the cal info. When the active cal type is Auto, the parent calls back into this object
 * through InformPercentageComplete, SendCalStatus and SetAbortCalStatus, and those calls are
 * re-raised as this object's public events. The constructor subscribes to the display utility's
 * error events, so the parent and its hardware controller must already be reachable at
 * construction. A frequency-counter error ends the cal, restarts sweeping and reports an Abort
 * completion through the parent.
 */
using System;
using System.Threading;
using RalleRa;
using ObneTec;
using mtError = ObneTec.VNAException;


namespace VallaLio.Impl
{
    internal class Auto100MHzCal : IAutoSystemReferenceCal
    {
        /// <summary>
        /// Shared calibration engine; Perform, AbortCal, progress, the completion event and cal
        /// info are all delegated to it.
        /// </summary>
        HundredMHzCal parent;
        public event EventHandler<OneParamEventArg<MTEnum.CalStatus>> CalStatusEvent;
        public event EventHandler<OneParamEventArg<MTEnum.CalStatus>> CalAbortCompleteEvent;
        public event EventHandler<OneParamEventArg<float>> PercentageCompleteChangeEvent;
        public event EventHandler<TwoParamEventArgs<float, MTEnum.DisplayInfoType>> TenMHzCalMaxErrEvent;
        public event EventHandler<TwoParamEventArgs<float, MTEnum.DisplayInfoType>> HundredMHzCalMaxErrEvent;
        public event EventHandler<TwoParamEventArgs<MTEnum.FreqCounterError, MTEnum.DisplayInfoType>> FreqCounterErrorEvent;
        internal HundredMHzCal Parent
        {
            set { parent = value; }
            get { return parent; }
        }

        private IIHardwareCalController HardwareController
        {
            get { return Parent.HardwareController; }
        }

        public Auto100MHzCal(HundredMHzCal parent)
        {
            Parent = parent;
            // Routes the display utility's 100 MHz max-error and counter-error reports through
            // this object's handlers below.
            HardwareController.SysCtrl.DisplayInfoUtil.HundredMHzCalMaxErrEvent += new EventHandler<TwoParamEventArgs<float, MTEnum.DisplayInfoType>>(DisplayInfoUtil_HundredMHzCalMaxErrEvent);
            HardwareController.SysCtrl.DisplayInfoUtil.FreqCounterErrorEvent += new EventHandler<TwoParamEventArgs<MTEnum.FreqCounterError, MTEnum.DisplayInfoType>>(DisplayInfoUtil_FreqCounterErrorEvent);
        }

        internal void InformPercentageComplete(float percentage)
        {
            // Reached only when the parent's progress actually changes, because
            // HundredMHzCal.PercentageComplete's setter ignores equal values.
            if (PercentageCompleteChangeEvent != null)
                PercentageCompleteChangeEvent(this, new OneParamEventArg<float>(percentage));
        }

        internal void SendCalStatus(OneParamEventArg<MTEnum.CalStatus> arg)
        {
            if (CalStatusEvent != null)
                CalStatusEvent(this, arg);
        }

        internal void SetAbortCalStatus(OneParamEventArg<MTEnum.CalStatus> arg)
        {
            
            // Picks the event by progress. Below 100 percent, with an abort subscriber present,
            // the abort is reported mid-cal through CalAbortCompleteEvent. Otherwise it falls back
            // to CalStatusEvent. For example, an abort at 42.5 goes to CalAbortCompleteEvent and
            // an abort at 100 goes to CalStatusEvent.
            if (CalAbortCompleteEvent != null && PercentageComplete < 100)
            {
                //abort in the middle of cal.
                CalAbortCompleteEvent(this, arg);
            }
            else
            {
                //abort after  cal is done.
                if(CalStatusEvent != null )
                    CalStatusEvent(this, arg);
            }
        }

        void DisplayInfoUtil_HundredMHzCalMaxErrEvent(object sender, TwoParamEventArgs<float, MTEnum.DisplayInfoType> e)
        {
            if (HundredMHzCalMaxErrEvent != null)
            {
                // Re-wraps the same two values with this object as sender, so listeners see the
                // auto cal rather than the display utility.
                HundredMHzCalMaxErrEvent(this, new TwoParamEventArgs<float, MTEnum.DisplayInfoType>(e.Arg1, e.Arg2));
            }
        }
        internal ActionClass.IIActionClass ActionClass
        {
            get { return parent.ActionClass; }
        } 
        void DisplayInfoUtil_FreqCounterErrorEvent(object sender, TwoParamEventArgs<MTEnum.FreqCounterError, MTEnum.DisplayInfoType> e)
        {
            // The steps run in order: end the cal state, flag a sweep start, apply the settings
            // and commit the active application. Only then are listeners notified and Abort passed
            // to the parent, which routes it to the base completion handler while Auto is active.
            ActionClass.SetEndCalState();
            ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.SendStartSweep);
            ActionClass.SettingChanges();
            Parent.HardwareController.SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.Commit();
            if (FreqCounterErrorEvent != null)
            {
                FreqCounterErrorEvent(this,new TwoParamEventArgs<MTEnum.FreqCounterError, MTEnum.DisplayInfoType>(e.Arg1,e.Arg2));
            }
            this.Parent.SetCalCompletStatus(new OneParamEventArg<MTEnum.CalStatus>(MTEnum.CalStatus.Abort));
            // Puts the system back to Active unless it is shutting down, so a counter error during
            // shutdown does not revive it.
            if (HardwareController.SysCtrl.SystemState != MTEnum.SystemStateEnum.Shutdown)
            {
                HardwareController.SysCtrl.SystemState = MTEnum.SystemStateEnum.Active;
            }
        }
                
        public void Perform()
        {
            try
            {
                // Runs as Auto. The parent sets the type and resets the completion event before
                // handing off to the hardware controller; system exceptions propagate to the
                // caller.
                Parent.Perform(DspConst.START_FUNCTION.INTERNAL_CAL_HUNDRED_MHZ, MTEnum.HundredMhzCalTypeEnum.Auto);
            }
            catch (mtError.VNASystemException mtException)
            {
                throw mtException;
            }
        }

        public System.Threading.AutoResetEvent CalCompleteAutoEvent
        {
            get { return Parent.CalCompleteAutoEvent; }
        }

        public void AbortCal()
        {
            Parent.AbortCal();
        }

        /// <summary>
        /// SetAbortCalStatus uses this value to tell an abort in the middle of the cal from one
        /// after it.
        /// </summary>
        public float PercentageComplete
        {
            get { return Parent.PercentageComplete; }
        }

        public IHardwareCalStatus CalInfo
        {
            get { return Parent.CalInfo; }
        }
    }
}
