/*
 * Acts as the automatic front end of the 10 MHz reference calibration. Perform starts the owning
 * TenMHzCal with the VSG start function and the Auto type, and the abort, progress, completion and
 * cal-info members all read through to that owner. The owner calls back into the internal methods
 * to raise this object's progress and status events. The constructor subscribes to two
 * display-utility events. A 10 MHz max-error report is passed straight on. A frequency-counter
 * error also ends the cal, marks it FAIL and moves the system to Standby unless it is in Error.
 */
using System;
using static AC_ManagedDspTypes.DspConst;
using VallaLio.Impl.ActionClass;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.VNAException;

namespace VallaLio.Impl
{
    class Auto10MHzCal : IAutoSystemReferenceCal
    {
        public event EventHandler<OneParamEventArg<CalStatus>> CalStatusEvent;

        public event EventHandler<OneParamEventArg<CalStatus>> CalAbortCompleteEvent;

        public event EventHandler<OneParamEventArg<float>> PercentageCompleteChangeEvent;

        public event EventHandler<TwoParamEventArgs<float, DisplayInfoType>> TenMHzCalMaxErrEvent;

        public event EventHandler<TwoParamEventArgs<float, DisplayInfoType>> HundredMHzCalMaxErrEvent;

        public event EventHandler<TwoParamEventArgs<FreqCounterError, DisplayInfoType>> FreqCounterErrorEvent;

        private TenMHzCal parent;

        internal TenMHzCal Parent
        {
            get { return parent; }
            set { parent = value; }
        }
        private IIHardwareCalController HardwareController
        {
            get { return Parent.HardwareController; }
        }

        /// <summary>
        /// Parent is assigned first because HardwareController reads through it. Neither
        /// subscription is removed in this class, so the display utility keeps a reference to this
        /// object.
        /// </summary>
        public Auto10MHzCal(TenMHzCal parent)
        {
            Parent = parent;
            HardwareController.SysCtrl.DisplayInfoUtil.TenMHzCalMaxErrEvent
                += new EventHandler<TwoParamEventArgs<float,DisplayInfoType>>(DisplayInfoUtil_TenMHzCalMaxErrEvent);
            HardwareController.SysCtrl.DisplayInfoUtil.FreqCounterErrorEvent
                += new EventHandler<TwoParamEventArgs<FreqCounterError,DisplayInfoType>>(DisplayInfoUtil_FreqCounterErrorEvent);
        }

        internal void InformPercentageComplete(float percentage)
        {
            if (PercentageCompleteChangeEvent != null)
                PercentageCompleteChangeEvent(this, new OneParamEventArg<float>(percentage));
        }

        internal void SendCalStatus(OneParamEventArg<CalStatus> arg)
        {
            if (CalStatusEvent != null)
                CalStatusEvent(this, arg);
        }

        /// <summary>
        /// The abort-complete event fires only when a handler exists and the owner's progress is
        /// below 100. At 100 percent, or with no handler, the same argument goes out as an ordinary
        /// status event instead.
        /// </summary>
        internal void SetAbortCalStatus(OneParamEventArg<CalStatus> arg)
        {
            if (CalAbortCompleteEvent != null && PercentageComplete < 100)
                CalAbortCompleteEvent(this, arg);
            else
            {
                if (CalStatusEvent != null)
                    CalStatusEvent(this, arg);
            }
        }

        /// <summary>
        /// Re-raises the value and display type unchanged, with this object as the sender.
        /// </summary>
        void DisplayInfoUtil_TenMHzCalMaxErrEvent(object sender, TwoParamEventArgs<float, DisplayInfoType> e)
        {
            if (TenMHzCalMaxErrEvent != null)
                TenMHzCalMaxErrEvent(this, new TwoParamEventArgs<float, DisplayInfoType>(e.Arg1, e.Arg2));
        }

        internal IIActionClass ActionClass
        {
            get { return parent.ActionClass; }
        }

        /// <summary>
        /// The action class is returned to the end-of-cal state, a start-sweep flag is set and
        /// applied, and the active application is committed. All of this happens before listeners
        /// hear of the error, and only then is FAIL recorded through the owner.
        /// </summary>
        void DisplayInfoUtil_FreqCounterErrorEvent(object sender, TwoParamEventArgs<FreqCounterError, DisplayInfoType> e)
        {
            ActionClass.SetEndCalState();
            ActionClass.ActionFlag.SetOn(ActionBitField.Flag.SendStartSweep);
            ActionClass.SettingChanges();
            Parent.HardwareController.SysCtrl.ChannelCollection.ActiveChannel
                        .CurrentApplication.Commit(); 

            if (FreqCounterErrorEvent != null)
                FreqCounterErrorEvent(this, new TwoParamEventArgs<FreqCounterError, DisplayInfoType>(e.Arg1, e.Arg2));

            Parent.SetCalCompletStatus(new OneParamEventArg<CalStatus>(CalStatus.FAIL));
            // An Error state is left as it is; every other state becomes Standby.
            if (HardwareController.SysCtrl.SystemState != SystemStateEnum.Error)
                HardwareController.SysCtrl.SystemState = SystemStateEnum.Standby;
        }

        #region IAutoSystemReferenceCal Members

        public void Perform()
        {
            try
            {
                // The Auto type makes the owner route completion, abort and status calls for this
                // run back to this object.
                Parent.Perform(START_FUNCTION.DO_VSG_CAL, TenMhzCalTypeEnum.Auto);
            }
            catch (VNASystemException e)
            {
                throw e;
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

        public float PercentageComplete
        {
            get { return Parent.PercentageComplete; }
        }

        public IHardwareCalStatus CalInfo
        {
            get { return Parent.CalInfo; }
        }

        #endregion
    }
}
