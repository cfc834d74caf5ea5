/*
 * Declares calls that report flatness-cal and active-mode changes for an external source, each
 * with the new value, an inform-DSP switch and action flags, plus action and system control
 * access.
 */
using ObneTec;
using VallaLio.Impl.ActionClass;

namespace VallaLio.Impl
{
    internal interface IIExternalSrcChanConfigCollection
    {
        void SendFlatnessCalActiveModeChangedEvent(ObneTec.MTEnum.ExtSrcEnum srcNum,
            bool val, bool informDSP, ActionBitField.Flag actions);
        void SendActiveModeChangedEvent(ObneTec.MTEnum.ExtSrcEnum srcNum,
            bool val, bool informDSP, ActionBitField.Flag actions);

        IIActionClass ActionClass { get; }
        ISystemControl SysCtrl { get; }
    }
}
