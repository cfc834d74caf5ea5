/*
 * Declares notifications for an external source's int address and its active state.
 */
namespace VallaLio.Impl
{
    internal interface IIExternalSrcCollection
    {
        void SendSrcAddressChangedEvent(ObneTec.MTEnum.ExtSrcEnum srcNum, int val);
        void SendSrcIsActiveChangedEvent(ObneTec.MTEnum.ExtSrcEnum srcNum, bool val);
    }
}
