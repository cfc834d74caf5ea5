/*
 * Keeps the sweep hold state for all channels as a list of per-channel Hold objects, an
 * instrument-wide function value and a shared hold condition. The public operations first set each
 * channel's Hold, then write the matching hold or unhold code into SysCtrl's ActionClass, raise a
 * send flag and call SettingChanges for the command to be sent. RestartAllChannels also clears
 * every channel's data buffer. For two instrument models it commits settings and requests a sweep
 * start, depending on preset state and on the hardware hold state read from a lazily fetched data
 * filter. Serialization stores the list, the condition and the function, with single sweep saved
 * as unhold.
 */
using System;
using System.Collections.Generic;
using ObneTec.MTEnum;
using ObneTec.Sweep;
using ObneTec;
using System.Runtime.Serialization ;
using Mobius_USB_Interface;

namespace VallaLio.Impl.Sweep
{
     [Serializable]
    class HoldConfiguration: MTObjectsWithSystemControl, IHoldConfiguration
    {
        IHoldCondition holdCondition;
        HoldFunctionEnum function;
        List<IHold> holdList;
        IMobius m_mobius2;
        /// <summary>
        /// Fetched from the system control factory on first use and cached. If the factory returns
        /// null, it is fetched again on the next access.
        /// </summary>
        IMobius mobius2
        {
            get
            {
                if (m_mobius2 == null)
                {
                    m_mobius2 = this.SysCtrl.HamClass.HamFactory.GetDifClass().GetDataFilter();
                }
                return m_mobius2;
            }
        }
    

        #region Construction
        /// <summary>
        /// Leaves the hold list and condition unset; both must be assigned through HoldList and
        /// HoldCondition before the other members run.
        /// </summary>
        public HoldConfiguration(ISystemControl sysCtrl):base(sysCtrl)
        {
        }       
        /// <summary>
        /// Creates one Hold per channel index from 0 to numberOfChannel minus 1. The loops
        /// elsewhere index up to MaxNumOfChannel, so the count must cover every channel value below
        /// it. The hold condition is still left unset.
        /// </summary>
        public HoldConfiguration(int numberOfChannel, ISystemControl sysCtrl): base(sysCtrl)
        {
            this.HoldList = new List<IHold>();
            for (int i = 0; i < numberOfChannel; i++)
            {
                HoldList.Add( new Hold((ChannelEnum)i, sysCtrl));
              
            }
           
        }
        #endregion
        #region "Serialization"
        /// <summary>
        /// Unlike ReferencePort, a read failure here is logged and then rethrown, so
        /// deserialization fails.
        /// </summary>
        private HoldConfiguration(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            try
            {
                holdList = (List<IHold>)info.GetValue("HoldList", typeof(List<IHold>));
                holdCondition = (IHoldCondition)info.GetValue("HoldCondition", typeof(IHoldCondition));
                this.function = (HoldFunctionEnum)info.GetValue("AllFunction", typeof(HoldFunctionEnum));

            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of HoldConfiguration.", ex);
                throw ex;
            }

        }
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                try
                {
                    base.GetObjectData(info, context);
                    info.AddValue("HoldList", holdList);
                    info.AddValue("HoldCondition", holdCondition);
                    // Single sweep is saved as unhold, and the live function field is changed to
                    // unhold as well, so the change outlasts the save.
                    if (function == HoldFunctionEnum.singleSweep)
                    {
                        function = HoldFunctionEnum.unhold;
                    }
                    info.AddValue("AllFunction", this.Function);
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of HoldConfiguration.", ex);
                    throw ex;
                }
            }
            catch (Exception)
            { 
                
            }

        }
        
        #endregion
       #region Internal functions
        /// <summary>
        /// Copies the condition and each channel's function through the WithoutListening variant,
        /// unlike the public operations, and then sets the overall function. No hold or unhold
        /// command is queued here.
        /// </summary>
        internal void InitializeFromClone(IHoldConfiguration clone)
        {
            ((HoldCondition)this.holdCondition).InitializeFromClone(clone.HoldCondition);
            for (ChannelEnum i = ChannelEnum.channel1; i < ChannelEnum.MaxNumOfChannel ; i++)
            {
                ((Hold)this.HoldList[(int)i]).SetHoldFunctionWithoutListening(clone[i].Function, this.HoldCondition.DutAut);
            }
            this.function = clone.Function;
            
            
        }
        /// <summary>
        /// Resets the condition and overall function, then restarts all channels, so the restart's
        /// buffer clears and sweep commands follow.
        /// </summary>
        internal void SetToDefault()
        {
            ((HoldCondition)this.holdCondition).SetToDefault();            
            this.function = HoldFunctionEnum.unhold;
            RestartAllChannels();
        }
        #endregion
        #region IHoldConfiguration Members

        /// <summary>
        /// Indexed by the integer value of ChannelEnum, both here and in the indexer.
        /// </summary>
        public List<IHold> HoldList
        {
            get
            {
                return holdList;
            }
            set
            {
                holdList = value;
            }
        }

        public HoldFunctionEnum Function
        {
            get { return function; }
        }

        /// <summary>
        /// ActionClass settings are set before the flag is raised, and SettingChanges comes last,
        /// so the send request carries the new unhold code.
        /// </summary>
        public void ContinuosAllChannels()
        {
            // send out flag telling sweep thread it should send this command.
            // first turn all local channel setting off.            
            for (ChannelEnum i = ChannelEnum.channel1; i < ChannelEnum.MaxNumOfChannel; i++) 
            {
                ((Hold)this.HoldList[(int)i]).SetHoldFunction(  HoldFunctionEnum.unhold);
            }          
            function = HoldFunctionEnum.unhold;
            this.SysCtrl.ActionClass.UnHoldFunction = ( AC_ManagedDspTypes.DspConst.UNHOLD_FUNCTION) (DspUnHoldFunction.UNHOLD_CONT_SWEEP);
            this.SysCtrl.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.SendUnHoldSweep);
            this.SysCtrl.ActionClass.SettingChanges();
        }

        public void HoldAllChannels()
        {
            // send out flag telling sweep thread it should send this command.
            // first turn all local channel setting off.
            for (ChannelEnum i = ChannelEnum.channel1; i < ChannelEnum.MaxNumOfChannel; i++)
            {
                ((Hold)this.HoldList[(int)i]).SetHoldFunction( HoldFunctionEnum.hold);
            }
            function = HoldFunctionEnum.hold;
            this.SysCtrl.ActionClass.HoldFunction = (AC_ManagedDspTypes.DspConst.HOLD_FUNCTION) (DspHoldFunction.HOLD_HOLD_SWEEP);
            this.SysCtrl.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.SendHoldSweep);
            this.SysCtrl.ActionClass.SettingChanges();
        }
        /// <summary>
        /// Each channel's data buffer is cleared before the single-sweep hold code is queued.
        /// </summary>
        public void SingleSweepHoldAllChannels()
        {
            for (ChannelEnum i = ChannelEnum.channel1; i < ChannelEnum.MaxNumOfChannel; i++)
            {
                ((Hold)this.HoldList[(int)i]).SetHoldFunction( HoldFunctionEnum.singleSweep);
            }
            for (ChannelEnum i = ChannelEnum.channel1; i < ChannelEnum.MaxNumOfChannel; i++)
            {
                SysCtrl.ActionCollectionInstance[i].ActiveAppActionObj.ActionFlag.SetOn
                    (VallaLio.Impl.ActionClass.ActionBitField.Flag.ClearDataBuffer);
            }
            function = HoldFunctionEnum.singleSweep;
            this.SysCtrl.ActionClass.HoldFunction = (AC_ManagedDspTypes.DspConst.HOLD_FUNCTION) (DspHoldFunction.HOLD_SINGLE_SWEEP);
            this.SysCtrl.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.SendHoldSweep);
            this.SysCtrl.ActionClass.SettingChanges();
        }


        public IHoldCondition HoldCondition
        {
            get
            {
                return holdCondition;
            }
            set
            {
                holdCondition = value;
            }
        }
        /// <summary>
        /// Channels in single sweep keep that mode and all others become unhold; the overall
        /// function field is not changed here.
        /// </summary>
        public void RestartAllChannels()
        {
            for (ChannelEnum i = ChannelEnum.channel1; i < ChannelEnum.MaxNumOfChannel; i++)
            {
                if (this.HoldList [(int)i].Function  == HoldFunctionEnum.singleSweep)
                {
                    ((Hold)this.HoldList[(int)i]).SetHoldFunction( HoldFunctionEnum.singleSweep);
                }
                else
                {
                    ((Hold)this.HoldList[(int)i]).SetHoldFunction(HoldFunctionEnum.unhold);
                }
            }
            for (ChannelEnum i = ChannelEnum.channel1; i < ChannelEnum.MaxNumOfChannel; i++)
            {
                SysCtrl.ActionCollectionInstance[i].ActiveAppActionObj.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.ClearDataBuffer);
            }
            // On these two models, outside preset state, settings are committed through channel1
            // and both start and unhold flags are raised together.
            if (SysCtrl.NIVNAModel == NIVNAModel.niVNA8 ||
                SysCtrl.NIVNAModel == NIVNAModel.niVNA3)
            {
                if (!this.SysCtrl.IsInPresetState )
                {
                    SysCtrl.ActionClass.UnHoldFunction = (AC_ManagedDspTypes.DspConst.UNHOLD_FUNCTION)(DspUnHoldFunction.UNHOLD_SINGLE_SWEEP);
                    this.SysCtrl.ForceCommit(ChannelEnum.channel1);
                    SysCtrl.ActionClass.ActionFlag.SetOn
                        (VallaLio.Impl.ActionClass.ActionBitField.Flag.SendStartSweep |
                        VallaLio.Impl.ActionClass.ActionBitField.Flag.SendUnHoldSweep);
                    this.SysCtrl.ActionClass.SettingChanges();

                }
                else
                {
                    // In preset state, the start is sent only when the data filter reports the
                    // hardware as unheld; otherwise nothing is queued.
                    if (mobius2 != null)
                    {
                        if (mobius2.HoldSweepState == HoldState.eUnhold)
                        {
                            SysCtrl.ActionClass.UnHoldFunction = (AC_ManagedDspTypes.DspConst.UNHOLD_FUNCTION)(DspUnHoldFunction.UNHOLD_SINGLE_SWEEP);
                            this.SysCtrl.ForceCommit(ChannelEnum.channel1);
                            SysCtrl.ActionClass.ActionFlag.SetOn
                                (VallaLio.Impl.ActionClass.ActionBitField.Flag.SendStartSweep |
                                VallaLio.Impl.ActionClass.ActionBitField.Flag.SendUnHoldSweep);
                            this.SysCtrl.ActionClass.SettingChanges();

                        }

                    }
                }
            }
            else
            {
                // Other models get only the unhold flag, with no commit and no start flag.
                SysCtrl.ActionClass.UnHoldFunction = (AC_ManagedDspTypes.DspConst.UNHOLD_FUNCTION)(DspUnHoldFunction.UNHOLD_SINGLE_SWEEP);
                SysCtrl.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.SendUnHoldSweep);
                this.SysCtrl.ActionClass.SettingChanges();
            }
        }

        #endregion
        #region IHoldConfiguration Members


        public IHold this[ChannelEnum key]
        {
            get
            {
                return HoldList[(int)key];
            }
            set
            {
                HoldList[(int)key] = value;
            }
        }

        #endregion

        /// <summary>
        /// Applies one function to every channel without changing the overall function field or
        /// queuing a command.
        /// </summary>
        internal void SetAllChannelHoldFunctionOnInitialization(HoldFunctionEnum func)
        {
            for (ChannelEnum i = ChannelEnum.channel1; i < ChannelEnum.MaxNumOfChannel; i++)
            {
                ((Hold)this.HoldList[(int)i]).SetHoldFunctionWithoutListening(func, this.HoldCondition.DutAut );
            }
        }
    }
}
