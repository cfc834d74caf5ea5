/*
 * Holds two user switches: whether ALC calibration is applied and whether level status is on. A
 * real change to either sets its DSP action flag and calls SettingChanges on the shared action
 * class. Setting the same value again sets no flag but still raises the matching event with the
 * current value.
 */
using System;

using ObneTec;

namespace VallaLio.Impl
{
    //holds user choice of hw cal to use
    internal class ApplyHardwareCal : MTObjectsWithSystemControl, IApplyHardwareCalSetup
    {
        #region Private Fields
        /// <summary>
        /// Both switches start on.
        /// </summary>
        private bool alcCal = true;
        private bool levelStatusOn = true;
        #endregion

        #region Events
        public event EventHandler<OneParamEventArg<bool>> ApplyAlcChangeEvent;
        public event EventHandler<OneParamEventArg<bool>> LevelStatusChangeEvent;
        #endregion

        #region Constructors
        public ApplyHardwareCal(ISystemControl sysCtrl):base(sysCtrl)
        {
        }
        #endregion

        #region Private Properties
        private ActionClass.IIActionClass ActionClass
        {
            get
            {
                return SysCtrl.ActionClass;
            }
        }
        #endregion

        #region Private Methods
        private void SetAction(ActionClass.ActionBitField.Flag flag)
        {
            ActionClass.ActionFlag.SetOn(flag);
            ActionClass.SettingChanges();
        }
        #endregion

        #region IApplyHardwareCalSetup Members
        public bool ApplyAlcCal
        {
            get
            {
                return alcCal;
            }
            set
            {
                try
                {
                    // The field is updated before SetAction, so if SetAction throws, the new value
                    // is kept, the error is only logged, and the event still reports the new
                    // value.
                    if (alcCal != value)
                    {
                        alcCal = value;
                        SetAction(Impl.ActionClass.ActionBitField.Flag.DSPSendApplyHwCalConfig);
                    }
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception in trying to set ApplyAlcCal.", ex);
                }
                finally
                {
                    // Runs on every set, whether the value changed or not, and even after an
                    // exception.
                    if (ApplyAlcChangeEvent != null)
                        ApplyAlcChangeEvent(this, new OneParamEventArg<bool>(alcCal));
                }
            }
        }
        public bool LevelStatusOn
        {
            get
            {
                return levelStatusOn;
            }
            set
            {
                try
                {
                    // Same pattern as ApplyAlcCal, but marks the system measurement configuration
                    // flag instead.
                    if (levelStatusOn != value)
                    {
                        levelStatusOn = value;
                        SetAction(Impl.ActionClass.ActionBitField.Flag.DSPSystemMeasConfig);
                    }
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception in trying to set LevelStatus.", ex);
                }
                finally
                {
                    if (LevelStatusChangeEvent != null)
                        LevelStatusChangeEvent(this, new OneParamEventArg<bool>(levelStatusOn));
                }
            }
        }
        #endregion
    }
}
