/*
 * Gives the manual 100 MHz reference calibration its control surface: starting a run is passed to
 * the parent calibration, while saving, aborting and exiting act on a hardware object fetched at
 * construction. That object stops sweeping and then saves or restores the timebase DAC. Any
 * restored value goes through DacNumber so listeners are told. Saving and the local abort path act
 * only while the system state is Cal100MHz; an abort in any other state is passed to the parent
 * instead.
 */
using System;
using System.Runtime.Remoting.Lifetime;

using AC_ManagedDspTypes;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.VNAException;

using Mobius_USB_Interface;


namespace VallaLio.Impl
{
    class Manual100MHzCal : Manual100MhzCalAbstract, IManualSystemReferenceCal
    {
        /// <summary>
        /// Every hardware step below is skipped when this is null, so those methods still run their
        /// state and event logic without a device.
        /// </summary>
        IMobius mobius2 = null;
        public event EventHandler DacNumChangeEvent;
        public event EventHandler<OneParamEventArg<CalStatus>> CalStatusEvent;
        public event EventHandler<OneParamEventArg<CalStatus>> CalAbortCompleteEvent;

        public Manual100MHzCal(HundredMHzCal parent)
            : base(parent)
        {
			mobius2 = HardwareController.SysCtrl.HamClass.HamFactory.GetDifClass().GetDataFilter();
        }
#region Interface methods
        public UInt32 QueryDACNum()
        {
            try
            {
                return Parent.QueryDACNum();
            }
            catch (Exception e)
            {
                throw e;
            }
           
        }
        /// <summary>
        /// Seeds the value without raising DacNumChangeEvent, unlike the DacNumber setter.
        /// </summary>
        internal void SetInitialDacNum(UInt32 dac)
        {
            dacNum = dac;
        }
        public UInt32 DacNumber
        {
            set
            {
                // Assigning the current value again is silent; only a real change raises the
                // event.
                if(dacNum != value)
                {
                    dacNum = value;
                    if (DacNumChangeEvent != null)
                    {
                        // Listeners get the new value wrapped in OneParamEventArg<UInt32>, so they
                        // must cast the EventArgs to read it.
                        DacNumChangeEvent(this, new OneParamEventArg<UInt32>(dacNum));
                    }
                }
                
            }
            get 
            {
                return dacNum;
            }
        }
        public void SaveCal()
        {

            try
            {
                // Outside Cal100MHz the call does nothing, so nothing is saved.
                if (HardwareController.SysCtrl.SystemState ==SystemStateEnum.Cal100MHz)
                {
                    HardwareController.SysCtrl.DisableFrontPanel(true);
                    // The save flag and the disabled front panel bracket the save. Save errors are
                    // logged and swallowed below, so both are always restored once StopSweep has
                    // succeeded.
                    Parent.SavingManualCal = true;
                    if (mobius2 != null)
                    {
                        mobius2.StopSweep();
						try
						{
							mobius2.SaveCurrentTimeBaseDac();
						}
						catch (Exception e)
						{
							MtELWrapper.WriteErrorToEventLog(e.Message + ": SaveCal in HundredMHzCal.cs");
						}
                    }
						
                    Parent.SavingManualCal = false;
                    HardwareController.SysCtrl.DisableFrontPanel(false);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Abort listeners take priority; CalStatusEvent gets the status only when nobody
        /// subscribes to CalAbortCompleteEvent.
        /// </summary>
        internal void SetAbortCalStatus(OneParamEventArg<CalStatus> arg)
        {
            if (CalAbortCompleteEvent != null)
            {
                CalAbortCompleteEvent(this, arg);
            }
            else if(CalStatusEvent != null)
            {
                CalStatusEvent(this, arg);
            }
        }

        internal override void SendCalStatus(OneParamEventArg<CalStatus> arg)
        {
            if (CalStatusEvent != null)
            {
                CalStatusEvent(this, arg);
            }
        }      

        public void Perform()
        {
            try
            {

                // The manual run is the parent's 100 MHz calibration started with no source type
                // selected.
                Parent.Perform(DspConst.START_FUNCTION.CALIBRATE_100MHZ, HundredMhzCalTypeEnum.NoSource);
               
            }
            catch (VNASystemException e)
            {
                throw e;
            }            
        }
        public void AbortCal()
        {
            try
            {
                if (HardwareController.SysCtrl.SystemState == SystemStateEnum.Cal100MHz)
                {
                    if (mobius2 != null)
                    {
                        mobius2.StopSweep();
                        // DacNumber is assigned only after RestoreTimeBaseDac returns, so a failed
                        // restore leaves it unchanged instead of setting it to 0.
                        UInt16 dac = 0;
                        try
                        {
                            mobius2.RestoreTimeBaseDac(ref dac);
                            this.DacNumber = dac;
                        }
                        catch (Exception e)
                        {
                            MtELWrapper.WriteErrorToEventLog(e.Message + ": AbortCal in HundredMHzCal.cs");
                        }
                       
                        // let's not restart sweeping until we exit the menu
                    }
                }
                else
                {
					// we should be listening to those allready, so we don't need to chekc again
					Parent.AbortCal();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
           
        }
        public void ExitCalMode()
        {
            try
            {
                if (mobius2 != null)
                {
                    UInt16 dac = 0;   
                    mobius2.StopSweep();
                   
                    try
                    {
                        mobius2.RestoreTimeBaseDac(ref dac);   
                        this.DacNumber = dac;
                    }
                    catch (Exception e)
                    {
                        MtELWrapper.WriteErrorToEventLog(e.Message + ": AbortCal in HundredMHzCal.cs");
                    }
                    // Unlike the abort path, leaving the menu resumes sweeping once the DAC has
                    // been restored.
                    mobius2.StartSweepIfNeeded(false);
                }
                // An Error state is kept, so leaving calibration does not hide a fault.
                if (HardwareController.SysCtrl.SystemState != SystemStateEnum.Error)
                {
                    HardwareController.SysCtrl.SystemState = SystemStateEnum.Idle;
                }
                // Success is reported even when the DAC restore failed, because that failure was
                // only logged.
                SetCalCompletStatus(new OneParamEventArg<CalStatus>(CalStatus.Success));
            }
            catch (Exception e)
            {
                throw e;
            }
        }
#endregion
        
    }
}
