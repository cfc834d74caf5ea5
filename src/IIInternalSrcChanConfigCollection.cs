/*
 * Mirrors the external-source version for internal sources and adds an auto/manual mode report;
 * each report takes the new value, an inform-DSP switch and action flags.
 */
using ObneTec;
using VallaLio.Impl.ActionClass;

namespace VallaLio.Impl
{
    internal interface IIInternalSrcChanConfigCollection
    {
        void SendFlatnessCalActiveModeChangedEvent(ObneTec.MTEnum.IntSrcEnum srcNum,
            bool val, bool informDSP, ActionBitField.Flag actions);
        void SendActiveModeChangedEvent(ObneTec.MTEnum.IntSrcEnum srcNum,
            bool val, bool informDSP, ActionBitField.Flag actions);
        void SendAutoManualModeChangedEvent(ObneTec.MTEnum.IntSrcEnum srcNum,
            bool val, bool informDSP, ActionBitField.Flag actions);

        IIActionClass ActionClass { get; }
        ISystemControl SysCtrl { get; }
    }
}
