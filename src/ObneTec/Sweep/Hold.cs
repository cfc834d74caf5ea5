// Interfaces of ObneTec.Sweep: hold.
using ObneTec.MTEnum;
using ObneTec.PostProcessing;
using ObneTec.PostProcessing.Calibration;
using System;
using System.Collections.Generic;

namespace ObneTec.Sweep
{
    /// <summary>Public contract of the hold.</summary>
    public interface IHold
    {
        /// <summary>Gets or sets the function.</summary>
        ObneTec.MTEnum.HoldFunctionEnum Function { get; set; }

        /// <summary>Restart sweep.</summary>
        void RestartSweep();

        /// <summary>Single sweep hold channel.</summary>
        void SingleSweepHoldChannel();

        /// <summary>Hold channel.</summary>
        void HoldChannel();

        /// <summary>Continue channel.</summary>
        void ContinueChannel();
    }

    /// <summary>Public contract of the hold condition.</summary>
    public interface IHoldCondition
    {
        /// <summary>Gets or sets the bias tee.</summary>
        bool BiasTee { get; set; }

        /// <summary>Gets or sets the dut aut.</summary>
        bool DutAut { get; set; }

        /// <summary>Gets or sets the hold power.</summary>
        float HoldPower { get; set; }

        /// <summary>Gets or sets the RF.</summary>
        bool RF { get; set; }
    }

    /// <summary>Public contract of the hold configuration.</summary>
    public interface IHoldConfiguration
    {
        /// <summary>Gets the function.</summary>
        HoldFunctionEnum Function { get; }

        /// <summary>Gets or sets the hold condition.</summary>
        IHoldCondition HoldCondition { get; set; }

        /// <summary>Gets or sets the item at the given key.</summary>
        IHold this[ChannelEnum key] { get; set; }

        /// <summary>Gets or sets the hold list.</summary>
        List<IHold> HoldList { get; set; }

        /// <summary>Continuos all channels.</summary>
        void ContinuosAllChannels();

        /// <summary>Hold all channels.</summary>
        void HoldAllChannels();

        /// <summary>Single sweep hold all channels.</summary>
        void SingleSweepHoldAllChannels();

        /// <summary>Restart all channels.</summary>
        void RestartAllChannels();
    }
}
