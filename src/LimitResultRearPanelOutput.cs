/*
 * Models a rear-panel limit result output as an on/off state and a polarity. Every assignment to
 * either one raises a change event, whether or not the value differs, and the event's second
 * argument is a fresh placeholder object.
 */
using System;

using ObneTec;

namespace VallaLio.Impl
{
    class LimitResultRearPanelOutput : ILimitResultRearPanelOutput
    {
        #region ILimitResultRearPanelOutput Members

        public void SetDefault()
        {
            // Raises RearPanelOutputOnOffChanged and then RearPanelOutputPolarityChanged, one
            // each, to any subscribers, even if the values were already the defaults.
            IsOn = false;
            Polarity = OutputPolarityEnum.ActiveHigh;
        }

        bool isOn = false;
        public bool IsOn
        {
            get
            {
                return isOn;
            }
            set
            {
                isOn = value;
                if (RearPanelOutputOnOffChanged != null)
                    RearPanelOutputOnOffChanged(this, new TwoParamEventArgs<bool, object>(value, new object()));
            }
        }

        OutputPolarityEnum polarity = OutputPolarityEnum.ActiveHigh;

        public OutputPolarityEnum Polarity
        {
            get
            {
                return polarity;
            }
            set
            {
                polarity = value;
                if (RearPanelOutputPolarityChanged != null)
                    RearPanelOutputPolarityChanged(this, new TwoParamEventArgs<OutputPolarityEnum, object>(value, new object()));
            }
        }

        public event EventHandler<TwoParamEventArgs<bool, object>> RearPanelOutputOnOffChanged;
        public event EventHandler<TwoParamEventArgs<OutputPolarityEnum, object>> RearPanelOutputPolarityChanged;
        #endregion
    }
}
