/*
 * Bundles a channel task record, a wait callback and an auto-reset trace event into one object
 * whose public fields the constructor fills.
 */
using System.Threading;

namespace VallaLio.Impl.HardwareAbstraction
{
    class ThreadParam
    {
        public ChannelTaskInfo TaskInfo;
        public WaitOrTimerCallback CallBack;
        public AutoResetEvent TraceEvent;

        public ThreadParam(ChannelTaskInfo taskInfo, WaitOrTimerCallback callBack, AutoResetEvent traceEvent)
        {
            this.TaskInfo = taskInfo;
            this.CallBack = callBack;
            this.TraceEvent = traceEvent;
        }
    }
}
