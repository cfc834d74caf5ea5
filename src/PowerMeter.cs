/*
 * Reports which power meter type the DSP reports and forwards power meter errors raised by the
 * system's display info helper. GetPowerMeterType stores its answer in LastPowerMeterQuery. When
 * the system does not allow DSP queries, it returns that stored value without touching the DSP.
 * GetMeter always queries and stores nothing. ConnectEvent must be called before
 * PowerMeterErrorEvent receives anything.
 */
using System;
using ObneTec;      // For User Interface
using AC_ManagedDspTypes;       // For DspConst
using AC_IntCommonInterfaces;
using VallaLio.Impl.ActionClass;

namespace VallaLio.Impl
{
    internal class PowerMeter : MTObjectsWithSystemControl, ObneTec.IPowerMeter
    {
        /// <summary>
        /// None until the first allowed query stores a result.
        /// </summary>
        private MTEnum.PowerMeterTypeEnum lastPowerMeterQuery = MTEnum.PowerMeterTypeEnum.None;
        public PowerMeter(SystemControl sysControl)
            : base(sysControl)
        {
            return;
        }

        public void ConnectEvent()
        {
            // Each call adds another handler, so calling it twice forwards every error twice.
            SysCtrl.DisplayInfoUtil.PowerMeterErrorEvent += new EventHandler<TwoParamEventArgs<MTEnum.PowerMeterError, MTEnum.DisplayInfoType>>(DisplayInfoUtil_PowerMeterErrorEvent);

            return;
        }
        private void DisplayInfoUtil_PowerMeterErrorEvent(object sender, TwoParamEventArgs<MTEnum.PowerMeterError, MTEnum.DisplayInfoType> e)
        {
            // The forwarded event carries the same two values but names this object as sender.
            if (PowerMeterErrorEvent != null)
                PowerMeterErrorEvent(this, new TwoParamEventArgs<MTEnum.PowerMeterError, MTEnum.DisplayInfoType>(e.Arg1, e.Arg2));
        }

        #region IPowerMeter Members

        #region Events
        // Forwards SysCtrl.DisplayInfoUtil.PowerMeterErrorEvent
        public event EventHandler<TwoParamEventArgs<MTEnum.PowerMeterError, MTEnum.DisplayInfoType>> PowerMeterErrorEvent;
        #endregion

        #region Properties

        #region LastPowerMeterQuery

        public MTEnum.PowerMeterTypeEnum LastPowerMeterQuery
        {
            get { return lastPowerMeterQuery; }
            set { lastPowerMeterQuery = value; }
        }

        #endregion

        #endregion

        #region Methods

        #region GetPowerMeterType

        public MTEnum.PowerMeterTypeEnum GetPowerMeterType()
        {

            MTEnum.PowerMeterTypeEnum ret = this.LastPowerMeterQuery;

            // Without permission, the previous result is returned unchanged and stored again.
            if (this.SysCtrl.QueryDSPAllow)
            {
                DspConst.POWER_METER_TYPE powerMeterType = DspConst.POWER_METER_TYPE.UNKNOWN;
                ret = MTEnum.PowerMeterTypeEnum.Unknown;

                IDspChannelCollection dspChnlCollection = this.SysCtrl.HamClass.DspChannelCollection;
                IDspChannel dspChnl = dspChnlCollection.GetChannel(1);

                DspConst.STATUS_TYPE stat;

                // The channel is stopped with DSP_HALTED around the query and started again with
                // COLLECT_GARBAGE before the status is checked, so Start is called even when the
                // query reports failure.
                dspChnl.Execute.Stop(DspConst.STOP_FUNCTION.DSP_HALTED);

                stat = dspChnl.Query.GetPowerMeterType(ref powerMeterType);

                dspChnl.Execute.Start(DspConst.START_FUNCTION.COLLECT_GARBAGE);

                if (stat == DspConst.STATUS_TYPE.OK)
                {
                    ret = ActionHelper.GetAppropMTPowerMeterType(powerMeterType);
                }
                else
                {
                    // A failed query gives None rather than Unknown.
                    ret = MTEnum.PowerMeterTypeEnum.None;
                }

                // The current application of channel index 0 is committed after every allowed
                // query, whatever the query's outcome.
                this.SysCtrl.ChannelCollection[0].CurrentApplication.Commit();
            }

            this.LastPowerMeterQuery = ret;
            return ret;
        }

        #endregion

        #region GetMeter

        /// <summary>
        /// Queries DSP channel 1 directly, without stopping it, without checking QueryDSPAllow and
        /// without updating LastPowerMeterQuery.
        /// </summary>
        public MTEnum.PowerMeterTypeEnum GetMeter()
        {
            DspConst.POWER_METER_TYPE powerMeterType = DspConst.POWER_METER_TYPE.UNKNOWN;
            MTEnum.PowerMeterTypeEnum ret = MTEnum.PowerMeterTypeEnum.Unknown;

            IDspChannelCollection dspChnlCollection = this.SysCtrl.HamClass.DspChannelCollection;
            IDspChannel dspChnl = dspChnlCollection.GetChannel(1);

            DspConst.STATUS_TYPE stat = dspChnl.Query.GetPowerMeterType(ref powerMeterType);

            if (stat == DspConst.STATUS_TYPE.OK)
            {
                ret = ActionHelper.GetAppropMTPowerMeterType(powerMeterType);
            }
            else
            {
                ret = MTEnum.PowerMeterTypeEnum.None;
            }

            return ret;
        }

        #endregion

        #endregion

        #endregion

    }
}
