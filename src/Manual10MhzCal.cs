/*
 * Runs a manual 10 MHz reference calibration. Perform hands the start to the parent calibration
 * object, and the caller adjusts DacNumber. The session then ends with SaveCal, AbortCal or
 * ExitCalMode, working against the hardware object fetched in the constructor. SaveCal and
 * AbortCal touch the hardware only while the system is in MANUAL_CAL; otherwise AbortCal defers to
 * the parent. Each ending stops the sweep before saving or restoring the time-base DAC, and DAC
 * changes and status reach listeners through the three events.
 */
using System;

using ObneTec;
using Mobius_USB_Interface;

namespace VallaLio.Impl
{
    class Manual10MHzCal : Manual10MhzCalAbstract, IManualSystemReferenceCal
    {
        #region public events
        public event EventHandler DacNumChangeEvent;
        public event EventHandler<OneParamEventArg<MTEnum.CalStatus>> CalStatusEvent;
        public event EventHandler<OneParamEventArg<MTEnum.CalStatus>> CalAbortCompleteEvent;
        #endregion public events

        #region data members
        private IMobius mobius2;
        #endregion data members

        #region constructor/destructor
        public Manual10MHzCal(TenMHzCal parent)
            : base(parent)
        {
            // This object can be null, and every later use checks for that, so the hardware steps
            // are skipped rather than failing.
            mobius2 = HardwareController.SysCtrl.HamClass.HamFactory.GetDifClass().GetDataFilter();
        }//Manual10MHzCal
        #endregion constructor/destructor

        #region public interface
        public UInt32 QueryDACNum()
        {
            try
            {
                return (Parent.QueryDACNum());
            }
            catch (Exception e)
            {
                throw (e);
            }
        }//QueryDACNum

        internal void SetInitialDacNum(UInt32 dac)
        {
            // Writes the field directly, so unlike the DacNumber setter it raises no
            // DacNumChangeEvent.
            dacNum = dac;
        }//SetInitialDacNum

        public UInt32 DacNumber
        {
            get { return (dacNum); }
            set
            {
                // The event fires only on a real change: setting 2048 when the value is already
                // 2048 raises nothing. Listeners receive a OneParamEventArg<UInt32> through a
                // plain EventHandler and must cast it.
                if (dacNum != value)
                {
                    dacNum = value;
                    if (null != DacNumChangeEvent)
                    {
                        DacNumChangeEvent(this,
                                new OneParamEventArg<UInt32>(dacNum));
                    }//if
                }//if
            }//set
        }//DacNumber;

        public void SaveCal()
        {
            try
            {
                if (HardwareController.SysCtrl.SystemState == MTEnum.SystemStateEnum.MANUAL_CAL)
                {
                    // The front panel stays disabled and SavingManualCal stays set while the sweep
                    // is stopped and the DAC is saved, and both are cleared afterwards.
                    HardwareController.SysCtrl.DisableFrontPanel(true);
                    Parent.SavingManualCal = true;
                    if (null != mobius2)
                    {
                        mobius2.StopSweep();
                        try
                        {
                            // A failed save is only written to the event log, so the flags below
                            // are still cleared and the caller sees no exception.
                            mobius2.SaveCurrentTimeBaseDac();
                        }
                        catch (Exception e)
                        { MtELWrapper.WriteErrorToEventLog(e.Message + ": SaveCal in TenMHzCal.cs"); }
                    }//if
                    Parent.SavingManualCal = false;
                    HardwareController.SysCtrl.DisableFrontPanel(false);
                }//if
            }
            catch (Exception e)
            { throw (e); }
        }//SaveCal

        internal void SetAbortCalStatus(OneParamEventArg<MTEnum.CalStatus> arg)
        {
            // Abort status goes to CalAbortCompleteEvent when it has subscribers and falls back to
            // CalStatusEvent otherwise; it is never sent to both.
            if (null != CalAbortCompleteEvent)
            {
                CalAbortCompleteEvent(this, arg);
            }
            else if (null != CalStatusEvent)
            {
                CalStatusEvent(this, arg);
            }//if
        }//SetAbortCalStatus

        internal override void SendCalStatus(OneParamEventArg<MTEnum.CalStatus> arg)
        {
            if (null != CalStatusEvent)
            {
                CalStatusEvent(this, arg);
            }//if
        }//SendCalStatus


        public void Perform()
        {
            try
            {
                // The start is delegated to the parent with the manual function code and the
                // MANUAL calibration type.
                Parent.Perform(AC_ManagedDspTypes.DspConst.START_FUNCTION.MANUAL_10MHZ_CAL, MTEnum.TenMhzCalTypeEnum.MANUAL);
            }
            catch (ObneTec.VNAException.VNASystemException e)
            {
                throw e;
            }
        }//Perform

        public void AbortCal()
        {
            try
            {
                if (HardwareController.SysCtrl.SystemState == MTEnum.SystemStateEnum.MANUAL_CAL)
                {
                    if (null != mobius2)
                    {
                        mobius2.StopSweep();
                        UInt16 num = 0;
                        try
                        {
                            // The hardware returns the restored DAC through the ref argument.
                            // Assigning it to DacNumber raises the change event if it differs, so
                            // listeners see the restored value.
                            mobius2.RestoreTimeBaseDac(ref num);
                            DacNumber = (uint)num;
                        }
                        catch (Exception e)
                        { MtELWrapper.WriteErrorToEventLog(e.Message + ": AbortCal in TenMHzCal.cs"); }
                    }//if

                }
                else
                {
                    // Outside MANUAL_CAL, the parent handles the abort.
                    Parent.AbortCal();
                }//if
            }
            catch (Exception e)
            { throw (e); }
        }//AbortCal

        public void ExitCalMode()
        {
            try
            {
                // When exit Manual system reference, first stop sweep, restore DAC, start sweep. 
                if (null != mobius2)
                {
                    UInt16 num = 0;
                    mobius2.StopSweep();
                    try
                    {
                        mobius2.RestoreTimeBaseDac(ref num);
                        DacNumber = (uint)num;
                    }
                    catch (Exception e)
                    { MtELWrapper.WriteErrorToEventLog(e.Message + ": AbortCal in TenMHzCal.cs"); }
                    // Unlike AbortCal, this path restarts the sweep after the DAC is restored.
                    mobius2.StartSweepIfNeeded(false);
                }

                // OFFLINE is left as it is, and any other state returns to ONLINE.
                if (HardwareController.SysCtrl.SystemState != MTEnum.SystemStateEnum.OFFLINE)
                {
                    HardwareController.SysCtrl.SystemState = MTEnum.SystemStateEnum.ONLINE;
                }//if
                // PASS is reported even when the DAC restore above failed and was only logged.
                SetCalCompletStatus(new OneParamEventArg<MTEnum.CalStatus>(MTEnum.CalStatus.PASS));
            }
            catch (Exception e)
            { throw (e); }
        }//ExitCalMode
        #endregion public interface

    }// class Manual10MHzCal
} // namespace VallaLio.Impl
