/*
 * Gives named system events an open-or-create helper and an open-or-wait helper, and routes
 * trace-data and display-info signals to BlockingQueueServer objects. The display-info server is
 * built once in the constructor. Each channel's trace server is built only when that channel is
 * registered, so a channel must be registered before it is signalled. Registering a channel first
 * flags any server already held for it to stop, then replaces it with a fresh one started for that
 * channel. Unregistering clears IsContinue and calls GetObjectReadyForGC but leaves the array
 * entry in place.
 */
using System.Threading;
using ObneTec;
using VallaLio.Impl.ControlEngine.HardwareAbstraction;
using VallaLio.Impl.HardwareAbstraction;
using VallaLio.Impl.ControlEngine;
using AC_ManagedDspTypes;

namespace VallaLio.Impl.HardwareAbstraction
{
    public static class NamedEvents
    {
        /// <summary>
        /// Opens the named event if it already exists; only when that fails with
        /// WaitHandleCannotBeOpenedException is a new one created, and only then do initialState
        /// and mode apply.
        /// </summary>
        public static EventWaitHandle OpenOrCreate(string name, bool initialState, EventResetMode mode)
        {
            EventWaitHandle ewh = null;
            try
            {
                ewh = EventWaitHandle.OpenExisting(name);
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                ewh = new EventWaitHandle(initialState, mode, name);
            }

            return ewh;

        }

        /// <summary>
        /// Polls every 50 ms until some other party has created the event, so the calling thread
        /// blocks indefinitely if that never happens.
        /// </summary>
        public static EventWaitHandle OpenOrWait(string name)
        {
            EventWaitHandle ewh = null;
            while (null == ewh)
            {
                try
                {
                    ewh = EventWaitHandle.OpenExisting(name);
                }
                catch (WaitHandleCannotBeOpenedException)
                {
                    Thread.Sleep(50);
                }
            }
            return ewh;
        }
    }

    class DspChannelEventController
    {
        BlockingQueueServer DspInfolockQueueServer = null;
        /// <summary>
        /// Has one slot per channel, indexed by the channel enum cast to int; each entry stays null
        /// until RegisterTraceEvent fills it.
        /// </summary>
        BlockingQueueServer[] DataTracelockQueueServers = new BlockingQueueServer[DspInterfaceClass.NumberOfChannel];

        internal DspChannelEventController(IHardwareAbstraction hmClass)
        {
            HamClass = hmClass;
            DspInfolockQueueServer = new BlockingQueueServer(hmClass);
        }

        /// <summary>
        /// Signal for trace data ready event
        /// </summary>
        /// <param name="channelIndex"></param>
        public void SignalTraceEvent(MTEnum.ChannelEnum channelIndex)
        {
            // Throws NullReferenceException if this channel was never registered, because only
            // RegisterTraceEvent fills the slot.
            DataTracelockQueueServers[(int)channelIndex].Enqueue();
        }


        /// <summary>
        /// Register trace data ready event
        /// </summary>
        /// <param name="channelIndex"></param>
        /// <param name="callBack"></param>
        public void RegisterTraceEvent(MTEnum.ChannelEnum channelIndex, WaitOrTimerCallback callBack)
        {
            // Stops any previous server for this channel before its slot is overwritten, so the
            // old instance is flagged to stop before it loses its reference here.
            this.UnRegisterTraceEvent(channelIndex);

            DataTracelockQueueServers[(int)channelIndex] = new BlockingQueueServer(this.HamClass);
            DataTracelockQueueServers[(int)channelIndex].Run(1, channelIndex);
        }

        /// <summary>
        /// Unregister trace data ready event
        /// </summary>
        /// <param name="channelIndex"></param>
        public void UnRegisterTraceEvent(MTEnum.ChannelEnum channelIndex)
        {
            if(DataTracelockQueueServers[(int)channelIndex] != null)
            {
                DataTracelockQueueServers[(int)channelIndex].IsContinue = false;
                DataTracelockQueueServers[(int)channelIndex].GetObjectReadyForGC();
            }
        }

        /// <summary>
        /// Signal for  display info read event
        /// </summary>
        public void SignalDspInfoEvent()
        {
            DspInfolockQueueServer.Enqueue();
        }

        /// <summary>
        /// Register for display info  event
        /// </summary>
        /// <param name="callBack"></param>
        public void RegisterDspInfoEvent(WaitOrTimerCallback callBack)
        {
            // The shared display-info server is flagged as not carrying trace data before it
            // starts; unlike channel servers, it is reused rather than replaced on each
            // registration.
            DspInfolockQueueServer.IsTraceDataQueue = false;
            DspInfolockQueueServer.Run(1);
        }

        /// <summary>
        /// Unregister for display info  event
        /// </summary>
        public void UnRegisterDspInfoEvent()
        {
            if (DspInfolockQueueServer != null)
            {
                DspInfolockQueueServer.IsContinue = false;
                DspInfolockQueueServer.GetObjectReadyForGC();
            }
        }

        private IHardwareAbstraction hamClass = null;   // Hardware abstraction instance
        internal IHardwareAbstraction HamClass
        {
            get { return hamClass; }
            set { hamClass = value; }
        }
    }
}
