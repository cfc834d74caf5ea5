/*
 * Declares a single call, taking a channel number, that reports the end of that channel's final
 * data.
 */
using ObneTec;

namespace VallaLio.Impl
{
    internal interface IIChannelCollection
    {
        void InformEndOfFinalData(MTEnum.ChannelEnum chanNum);
    }
}
