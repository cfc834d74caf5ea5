/*
 * Holds the hold settings shared by all channels (BiasTee, DutAut, RF and HoldPower), plus two
 * forced overrides derived from the system state. Setters raise their change event with the Common
 * channel and, except for DutAut, set SendHardwareConfig on the system action class and call
 * SettingChanges. The force properties send a hardware update only when their value actually
 * changes. SetValueBaseOnSystemChange recomputes the overrides when the system state changes, and
 * in SweepState the BiasTee and RF setters keep them in step.
 */
using System;
using System.Runtime.Serialization;

namespace VallaLio.Impl.Sweep
{
    [Serializable]
    internal class HoldCondition : MTObjectsWithSystemControl, ObneTec.Sweep.IHoldCondition, ISerializable
    {
        #region Instrument Load and Save functions

        private event EventHandler biasTeeChanged;
        private event EventHandler dutAutChanged;
        private event EventHandler holdRFChanged;

        private bool forceBiasTeeOff = false;
        private bool forceRFOff = false;

        public event EventHandler BiasTeeEvent
        {
            add
            {
                biasTeeChanged += value;
            }
            remove
            {
                biasTeeChanged -= value;
            }
        }

        public event EventHandler DutAutEvent
        {
            add
            {
                dutAutChanged += value;
            }
            remove
            {
                dutAutChanged -= value;
            }
        }

        public event EventHandler HoldRFEvent
        {
            add
            {
                holdRFChanged += value;
            }
            remove
            {
                holdRFChanged -= value;
            }
        }

        public HoldCondition(ObneTec.ISystemControl sysCtrl)
            : base(sysCtrl) 
        {
            // Overrides the field initializer of 0. The deserialization constructor does not run
            // this constructor, so it relies on the stored value.
            holdPower = -20;
        }
        private HoldCondition(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            try
            {
                // A failed read is logged and rethrown, then caught by the outer handler, so the
                // object is still built. Fields not yet read keep their initializers; for example,
                // holdPower stays 0 rather than -20.
                try
                {
                    this.biasTee = info.GetBoolean("BiasTee");
                    this.dutAut = info.GetBoolean("DutAut");
                    this.rf = info.GetBoolean("Rf");
                    this.holdPower = (float)info.GetValue("HoldPower", typeof(float));
                }
                catch (Exception err)
                {
                    MtELWrapper.WriteErrorToEventLog(err.Message);
                    throw;
                }
            }
            catch (Exception)
            {
            }
        }

       

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                base.GetObjectData(info, context);
                info.AddValue("BiasTee", this.biasTee);
                info.AddValue("DutAut", this.dutAut);
                info.AddValue("Rf", this.rf);
                info.AddValue("HoldPower", this.holdPower);
            }
            catch (Exception)
            {
            }
        }

        internal void InitializeFromClone(ObneTec.Sweep.IHoldCondition clone)
        {
            // Copies straight into the fields, so no change events are raised and no hardware
            // configuration is requested.
            this.biasTee = clone.BiasTee;
            this.dutAut = clone.DutAut;
            this.rf = clone.RF;
            this.holdPower = clone.HoldPower;
        }

        #endregion DefaultPresetLoadAndSaveFunctions

        #region User-Defined




        internal void SetToDefault()
        {
            // BiasTee, DutAut and RF go through their setters, raising events and hardware
            // updates. holdPower is written directly, so HoldPowerChangeEvent is not raised.
            this.BiasTee = true;
            this.DutAut = false;
            this.RF = true;
            this.holdPower = -20;
        }

        internal void SetValueBaseOnSystemChange(ObneTec.MTEnum.SystemStateEnum state)
        {
            ObneTec.MTEnum.SystemStateEnum sysState = state;
            switch (sysState)
            {
                case ObneTec.MTEnum.SystemStateEnum.CalState:
                    // In calibration, and in any unlisted state, ForceBiasTee is true only while
                    // some channel is in RF calibration, and RF is never forced off.
                    if (SysCtrl.AnyChannelInRFCalState())
                    {
                        this.ForceBiasTee = true;
                        this.ForceRFOff = false;
                    }
                    else
                    {
                        this.ForceBiasTee = false;
                        this.ForceRFOff = false;
                    }
                    return;

                case ObneTec.MTEnum.SystemStateEnum.PresetState:
                    // Preset always forces the bias tee and leaves RF unforced.
                    this.ForceBiasTee = true;
                    this.ForceRFOff = false;
                    return;

                case ObneTec.MTEnum.SystemStateEnum.SweepState:
                    // In sweep state the overrides are the inverse of the user settings. For
                    // example, BiasTee false and RF true give ForceBiasTee true and ForceRFOff
                    // false.
                    this.ForceBiasTee = !this.BiasTee;
                    this.ForceRFOff = !this.RF;
                    return;

                default:                
                    if (SysCtrl.AnyChannelInRFCalState())
                    {
                        this.ForceBiasTee = true;
                        this.ForceRFOff = false;                        
                    }
                    else
                    {
                        this.ForceBiasTee = false;
                        this.ForceRFOff = false;
                    }
                    return;
            }
        }

        public bool ForceRFOff
        {
            get
            {
                return this.forceRFOff;
            }
            set
            {
                // The change guard means repeated state notifications with the same result send no
                // hardware update.
                if (this.forceRFOff != value)
                {
                    this.forceRFOff = value;
                    this.SysCtrl.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.SendHardwareConfig);
                    this.SysCtrl.ActionClass.SettingChanges();
                }
            }
        }

        public bool ForceBiasTee
        {
            get
            {
                return this.forceBiasTeeOff;
            }
            set
            {
                if (this.forceBiasTeeOff != value)
                {
                    this.forceBiasTeeOff = value;
                    this.SysCtrl.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.SendHardwareConfig);
                    this.SysCtrl.ActionClass.SettingChanges();
                }
            }
        }

        bool biasTee = true;

        public bool BiasTee
        {
            get
            {
                return this.biasTee;
            }
            set
            {
                this.biasTee = value;
                // The event and the hardware update happen on every assignment, even when the
                // value is unchanged.
                if (biasTeeChanged != null)
                {
                    biasTeeChanged(this, new ObneTec.ThreeParamEventArgs<bool>(biasTee, ObneTec.MTEnum.ChannelEnum.Common, ObneTec.MTEnum.ApplicationEnum.Actual));
                }
                // The override is kept in step only in sweep state. That assignment may itself
                // queue a hardware update before the one that follows.
                if (this.SysCtrl.SystemState == ObneTec.MTEnum.SystemStateEnum.SweepState)
                    this.ForceBiasTee = !this.biasTee;
                this.SysCtrl.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.SendHardwareConfig);
                this.SysCtrl.ActionClass.SettingChanges();
            }
        }

        bool dutAut = false;

        public bool DutAut
        {
            get
            {
                return this.dutAut;
            }
            set
            {
                // DutAut only raises its event and requests no hardware configuration.
                this.dutAut = value;
                if (dutAutChanged != null)
                {
                    dutAutChanged(this, new ObneTec.ThreeParamEventArgs<bool>(dutAut, ObneTec.MTEnum.ChannelEnum.Common, ObneTec.MTEnum.ApplicationEnum.Actual));
                }
            }
        }

        bool rf = true;

        public bool RF
        {
            get
            {
                return this.rf;
            }
            set
            {
                this.rf = value;
                if (holdRFChanged != null)
                {
                    holdRFChanged(this, new ObneTec.ThreeParamEventArgs<bool>(rf, ObneTec.MTEnum.ChannelEnum.Common, ObneTec.MTEnum.ApplicationEnum.Actual));
                }
                // As with BiasTee, in sweep state ForceRFOff follows the inverse of RF; for
                // example, RF false sets ForceRFOff true.
                if (this.SysCtrl.SystemState == ObneTec.MTEnum.SystemStateEnum.SweepState)
                    this.ForceRFOff = !this.rf;
                this.SysCtrl.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.SendHardwareConfig);
                this.SysCtrl.ActionClass.SettingChanges();
            }
        }

        private event EventHandler holdPowerChanged;

        public event EventHandler HoldPowerChangeEvent
        {
            add
            {
                holdPowerChanged += value;
            }
            remove
            {
                holdPowerChanged -= value;
            }
        }

        /// <summary>
        /// Zero is seen only when the normal constructor has not run; HoldCondition(sysCtrl) and
        /// SetToDefault both use -20.
        /// </summary>
        float holdPower = 0;
        public float HoldPower
        {
            get
            {
                return this.holdPower;
            }
            set
            {
                // The event is raised only when the value changes, compared exactly as floats, but
                // the hardware configuration is requested on every assignment.
                if (this.holdPower != value)
                {
                    this.holdPower = value;
                    if (holdPowerChanged != null)
                        holdPowerChanged(this, new ObneTec.ThreeParamEventArgs<float>(holdPower, ObneTec.MTEnum.ChannelEnum.Common, ObneTec.MTEnum.ApplicationEnum.Actual));
                }
                this.SysCtrl.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.SendHardwareConfig);
                this.SysCtrl.ActionClass.SettingChanges();
            }
        }
        #endregion
    }
}
