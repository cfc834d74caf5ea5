/*
 * Holds a registered wait handle together with the channel index it belongs to; the constructor
 * fills both public fields.
 */
using System.Threading;
using ObneTec;

namespace VallaLio.Impl.HardwareAbstraction
{
    class ChannelTaskInfo
    {
        public RegisteredWaitHandle Handle;
        public MTEnum.ChannelEnum ChannelIndex;

        public ChannelTaskInfo(RegisteredWaitHandle handle, MTEnum.ChannelEnum channelIndex)
        {
            this.Handle = handle;
            this.ChannelIndex = channelIndex;
        }
    }
}
