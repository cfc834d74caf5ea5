namespace VallaLio.Impl
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using ObneTec;

    /// <summary>
    /// Base for the system-wide limit test state. It keeps the failed channel list, the last
    /// reported overall result, the fail sign state and the limit line colour that is pushed to
    /// every limit controller.
    /// </summary>
    [Serializable]
    abstract internal class SystemLimitController : MTObjectsWithSystemControl, ISystemLimitController
    {
        /// <summary>
        /// Set by the rear-panel polarity event and cleared once the result has been sent again, so
        /// that a polarity change alone forces the output to refresh.
        /// </summary>
        private bool isRearPanelOutputPolarityChanged = false;
        /// <summary>
        /// list of channel limit controller
        /// </summary>
        private List<IChannelLimitController> channelLimitControllers = new List<IChannelLimitController>(1);
        /// <summary>
        /// List of failed channels
        /// </summary>
        private List<MTEnum.ChannelEnum> failedChannels = new List<MTEnum.ChannelEnum>(1);
        /// <summary>
        /// RearPanel output
        /// </summary>
        private ILimitResultRearPanelOutput rearPanelOut = new LimitResultRearPanelOutput();
        /// <summary>
        /// Last result sent to the rear panel. It starts as pass, so the first fail with the output
        /// on is sent at once.
        /// </summary>
        private bool isSuccess = true;
        private Color limitLineColor = Color.Red;
        private bool isFailSignShowing = false;

        /// <summary>
        /// Constructor
        /// </summary>
        internal SystemLimitController(SystemControl sysCtrl)
            : base(sysCtrl)
        {
            // The handler only raises a flag. The hardware output changes on the next ProcessLimit
            // call, not at the moment polarity changes.
            rearPanelOut.RearPanelOutputPolarityChanged += new EventHandler<TwoParamEventArgs<OutputPolarityEnum, object>>(rearPanelOut_RearPanelOutputPolarityChanged);
        }

        /// <summary>
        /// Sets the rear panel output to its default settings
        /// </summary>
        public void SetRearPanelOutputToDefault()
        {
            // The cast expects the concrete output type assigned in the field initializer. Any
            // other ILimitResultRearPanelOutput would throw here.
            LimitResultRearPanelOutput output = (LimitResultRearPanelOutput)rearPanelOut;
            output.SetDefault();
        }

        private void rearPanelOut_RearPanelOutputPolarityChanged(object sender, TwoParamEventArgs<OutputPolarityEnum, object> e)
        {
            isRearPanelOutputPolarityChanged = true;
        }

        /// <summary>
        /// Check whether any limit test on system is on by checking the limit test setting of all the channels in the system
        /// </summary>
        /// <returns>limit setting on any one of the channels</returns>
        public bool IsAnyLimitTestOn()
        {
            IChannelCollection channels = SysCtrl.ChannelCollection;
            bool anyOn = false;
            // A channel counts only when it is displayed and one of its limit controllers is
            // testing. The inner break only leaves that channel's loop, and the result is the same
            // either way.
            foreach (IChannel chn in channels)
            {
                if (chn.IsDisplay)
                {
                    // The "as" cast yields null for an application that is not an ApplicationBase,
                    // and the member access then throws.
                    List<ILimitController> limitControllers = (chn.CurrentApplication as ApplicationBase).ChannelLimitController.LimitControllerList;
                    foreach (LimitController limit in limitControllers)
                    {
                        if (limit.IsTesting)
                        {
                            anyOn = true;
                            break;
                        }
                    }
                }
            }
            return anyOn;
        }

        /// <summary>
        /// Report limit test state changed to client
        /// </summary>
        internal void ReportLimitTestStateChanged(ChannelLimitController chLimitController, LimitController limitController)
        {
            bool isAnyLimitTestOn = this.IsAnyLimitTestOn();
            if (this.LimitTestStateChanged != null)
            {
                // Listeners get the state of the whole system, not of the controller passed in.
                // The two parameters are not used.
                this.LimitTestStateChanged(this, new TwoParamEventArgs<bool, object>(isAnyLimitTestOn, new object()));
            }
        }

        /// <summary>
        /// Get the channels failed test due to limit test result. The result computed in PostProcess
        /// </summary>
        public List<MTEnum.ChannelEnum> GetLimitTestFailedChannels()
        {
            // Returns a copy, so callers can change it without touching the list of the last
            // ProcessLimit.
            List<MTEnum.ChannelEnum> chans = new List<MTEnum.ChannelEnum>(1);
            foreach (MTEnum.ChannelEnum ch in failedChannels)
            {
                chans.Add(ch);
            }
            return chans;
        }

        /// <summary>
        /// Gathers the failed channels
        /// </summary>
        /// <param name="channels">channel collection</param>
        protected void GetherFailedChannels(IChannelCollection channels)
        {
            // The list is built anew on every pass and replaces the last one only when complete, so a
            // caller copying it on its own thread never finds it cleared or half built. Channels that
            // now pass drop out.
            List<MTEnum.ChannelEnum> failed = new List<MTEnum.ChannelEnum>(1);
            foreach (IChannel chn in channels)
            {
                if (chn.IsDisplay)
                {
                    List<ILimitController> limitControllers = ((ApplicationBase)chn.CurrentApplication).ChannelLimitController.LimitControllerList;
                    foreach (LimitController limit in limitControllers)
                    {
                        if (limit.IsTesting)
                        {
                            // A channel fails when either its upper or its lower trace limit
                            // collection fails. Each channel is added at most once because of the
                            // break.
                            if (!limit.LimitCollection.IsTestPass || !limit.LowerTraceLimitCollection.IsTestPass)
                            {
                                failed.Add(chn.ChannelNumber);
                                break;
                            }
                        }
                    }
                }
            }
            failedChannels = failed;
        }

        /// <summary>
        /// forwards the result to the requestor
        /// </summary>
        public bool OverallLimitTestResult
        {
            get
            {
                return isSuccess;
            }
        }

        /// <summary>
        /// Processes the limit test results of the channels
        /// </summary>
        /// <param name="channels">channel collection</param>
        internal virtual void ProcessLimit(IChannelCollection channels)
        {
            // With no test on, nothing is raised and the stored result and rear panel stay as they
            // were.
            if (!IsAnyLimitTestOn())
                return;

            GetherFailedChannels(channels);
            bool success = true;
            if (failedChannels.Count > 0)
            {
                success = false;
            }
            if (this.LimitTestResult != null)
            {
                //send channel failed info to client
                this.LimitTestResult(this, new TwoParamEventArgs<bool, List<MTEnum.ChannelEnum>>(success, failedChannels));
            }
            // The output is sent only when it is on and the result flipped or polarity changed.
            // While it is off, isSuccess is not updated, so OverallLimitTestResult keeps the last
            // value that was sent.
            if (this.RearPanelOutput.IsOn && (((isSuccess == success) == false) || isRearPanelOutputPolarityChanged == true))
            {
                isSuccess = success;
                isRearPanelOutputPolarityChanged = false;
                SysCtrl.SendLimitTestResult();
                // Commits through channel 1 only. This assumes channel 1 always exists in the
                // collection.
                this.SysCtrl.ChannelCollection[MTEnum.ChannelEnum.Ch_1].CurrentApplication.Commit();
            }
        }

        /// <summary>
        /// Gets the list of ChannelLimitControllers in the system
        /// </summary>
        public List<IChannelLimitController> ChannelLimitControllers
        {
            get { return channelLimitControllers; }
        }
        /// <summary>
        /// Gets value indicating whther show-fail sign should be displayed
        /// </summary>
        public bool IsFailSignShowing
        {
            get
            {
                return isFailSignShowing;
            }
        }

        /// <summary>
        /// Gets the rear panel output config
        /// </summary>
        public ILimitResultRearPanelOutput RearPanelOutput
        {
            get { return rearPanelOut; }
        }
        /// <summary>
        /// shows the failed sign
        /// </summary>
        public void ShowFailSign()
        {
            isFailSignShowing = true;
            if (this.ShowFailSignStateChanged != null)
            {
                this.ShowFailSignStateChanged(this, new TwoParamEventArgs<bool, object>(true, new object()));
            }
        }
        /// <summary>
        /// Event to indicate the show fail sig state changed
        /// </summary>
        public event EventHandler<TwoParamEventArgs<bool, object>> ShowFailSignStateChanged;

        /// <summary>
        /// hides the failed sign
        /// </summary>
        public void HideFailSign()
        {
            isFailSignShowing = false;
            if (this.ShowFailSignStateChanged != null)
            {
                this.ShowFailSignStateChanged(this, new TwoParamEventArgs<bool, object>(isFailSignShowing, new object()));
            }
        }

        /// <summary>
        /// Event raised to indicate overall limit test result
        /// Arg: True if limit test pass on all channels and traces
        /// List of channels emum failed the limit test
        /// </summary>
        public event EventHandler<TwoParamEventArgs<bool, List<MTEnum.ChannelEnum>>> LimitTestResult;

        public event EventHandler<TwoParamEventArgs<bool, object>> LimitTestStateChanged;

        public Color LimitLineColor
        {
            get
            {
                return this.limitLineColor;
            }
            set
            {
                this.limitLineColor = value;
                // The cast to ChannelLimitController throws if the list holds any other
                // implementation. Only controllers already in the list get the new colour.
                foreach (ChannelLimitController channelLimitController in this.ChannelLimitControllers)
                {
                    foreach (LimitController limitController in channelLimitController.LimitControllerList)
                    {
                        limitController.LimitLineColor = value;
                    }
                }
            }
        }
    }
}
