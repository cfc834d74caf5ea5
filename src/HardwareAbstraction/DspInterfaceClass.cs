/*
 * Connects the DIF device object to a caller-supplied dictionary of per-channel byte queues that a
 * shared ReaderWriterLock guards. Outside simulation mode the constructor binds the device index,
 * and in every mode it subscribes to raw trace and info-display events. Info-display events are
 * re-raised as DspInfoEvent. Each raw trace buffer goes through Enqueue: the queues are created on
 * first use, then room is made, then the buffer is appended under the writer lock, then the
 * channel event controller is signalled. To make room, simulation drops the oldest entry and
 * device mode waits.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Threading;
using System.Collections.Generic;
using AC_Ham;
using AC_ManagedDspTypes;
using ObneTec;
using VallaLio.Impl.StateMachine;
using VallaLio.Impl;
using VallaLio;
using VallaLio.Impl.ControlEngine.HardwareAbstraction;
using Microsoft.Win32.SafeHandles;


namespace VallaLio.Impl.HardwareAbstraction
{
    [Serializable]
    internal class DspInterfaceClass
    {
        #region Private
        /// <summary>
        /// Sizes the queue dictionary and the queue-empty event list; with one channel, only key 0
        /// is ever created.
        /// </summary>
        public static readonly int NumberOfChannel = 1;
        public static readonly UInt32 MaximumPoints = 100001u;
        public static readonly UInt32 DefaultDataPoints = 601u;
        private IDif difClass = null;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        public DspInterfaceClass() { }
        /// <summary>
        /// The queue dictionary and its lock are shared with the caller, so the same lock must
        /// guard every access made elsewhere.
        /// </summary>
        public DspInterfaceClass(Dictionary<int, Queue<Byte[]>> rawDspDataQueue, ReaderWriterLock rwLockRawDspData, IHardwareAbstraction ham)
        {
            this.ham = ham;
            this.rawDspDataQueue = rawDspDataQueue;
            this.rwLockRawDspData = rwLockRawDspData;
            difClass = this.ham.HamFactory.GetDifClass();

            if (!HamClass.isSimulationMode)
            {
                bool result = false;
                // An exception from SetDeviceIdx is only logged; result stays false, so the "Can't
                // register device" exception below is still thrown.
                try
                {
                    result = difClass.SetDeviceIdx(this.ham.DeviceIdx, HamClass.useFakeMeasData);
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog(ex.Message + ": DspInterfaceClass constructor");
                } 
                if (result == false)
                {
                    MtELWrapper.WriteErrorToEventLog("Can't set deviceIdx.");
                    throw new Exception("Can't register device.");
                }
            }
            difClass.OnRawTraceData += new EventHandler(OnRawTraceData);
            difClass.OnRawInfoDisplayData += new EventHandler(OnRawInfoDisplayData);
            this.ham.HamFactory.InitializeCDifBoardDiffClass();
            queueEmptyEvents = new List<AutoResetEvent>(NumberOfChannel);
            // Creates one unsignaled auto-reset event per channel, index-aligned with the queue
            // keys; WaitForDataQueueReady waits on these.
            for (int i = 0; i < NumberOfChannel; i++)
            {
                queueEmptyEvents.Add(new AutoResetEvent(false));
            }
        }

        public void DetachEventListeners()
        {
            if (this.difClass != null)
            {
                // Removing a newly created delegate still works because delegate equality compares
                // target and method, so this undoes the constructor's subscriptions.
                this.difClass.OnRawTraceData -= new EventHandler(OnRawTraceData);
                this.difClass.OnRawInfoDisplayData -= new EventHandler(OnRawInfoDisplayData);
            }
        }

        private void OnRawInfoDisplayData(object sender, EventArgs e)
        {
            // The cast throws InvalidCastException if the DIF raises this event with any other
            // argument type.
            DspInfoEventArgs args = (DspInfoEventArgs)e;
            if (DspInfoEvent != null)
            {
                DspInfoEvent(this, args);
            }
        }

        public void StartSweep(int channel)
        {
            this.difClass.Start();
        }
        public void StopSweep(int channel)
        {
            this.difClass.Stop();
        }

        private void OnRawTraceData(object sender, EventArgs e)
        {
            TraceDataEventArgs args = (TraceDataEventArgs)e;
            // Queues are created only while the dictionary is still empty, so the first trace
            // event sets up keys 0 to NumberOfChannel - 1 and later events reuse them.
            if (rawDspDataQueue.Count == 0)
            {
                for (Byte i = 0; i < NumberOfChannel; i++)
                {
                    Queue<Byte[]> channelQueue = new Queue<Byte[]>();
                    rawDspDataQueue[i] = channelQueue;
                }
            }
            
            
                Enqueue(args);
            
        }

        private Channel GetChannel(int channelIndex)
        {
            return HamClass.GetSysControl().ChannelCollection[channelIndex] as Channel;
        }
        public event EventHandler DspWaitForPC;

        private void FireWaitForPCEvent()
        {

            if (DspWaitForPC != null)
            {
                DspWaitForPC(this, new EventArgs());
            }
        }

        private void Enqueue(AC_Ham.TraceDataEventArgs args)
        {
            // Sleep(0) gives up the rest of the time slice right after the event is set, giving
            // any thread waiting on rawTraceEvent a chance to run.
            rawTraceEvent.Set();
            Thread.Sleep(0);
            // The same value is cast to int for the dictionary key and to ChannelEnum for the
            // signal, so both enums must share numeric values.
            DspConst.CHANNEL_TYPE channelInex = args.channelIndex;
            if (ham.HamFactory.IsSimulationMode())
            {
                rwLockRawDspData.AcquireWriterLock(-1);
                try
                {
                    // In simulation the queue is capped at 127: with 127 entries, the oldest is
                    // dropped to leave 126, and the new buffer brings it back to 127.
                    if (rawDspDataQueue[(int)channelInex].Count >= 127)
                    {
                        rawDspDataQueue[(int)channelInex].Dequeue();
                    }
                }
                finally
                {
                    rwLockRawDspData.ReleaseWriterLock();
                }
                LockandEnqueue(args, channelInex);
                HamClass.ChannelEventController.SignalTraceEvent((ObneTec.MTEnum.ChannelEnum)channelInex);
                return;
            }
            else
            {
                // Outside simulation the producer waits for room instead of discarding data, but
                // the enqueue still happens if the wait ends early.
                WaitForDataQueueReady(args, channelInex);
                LockandEnqueue(args, channelInex);
                HamClass.ChannelEventController.SignalTraceEvent((ObneTec.MTEnum.ChannelEnum)channelInex);
            }
            
        }

        public static int GetChannelQueueSize(DspConst.CHANNEL_TYPE channelInex)
        {
            // Returns the same limit of 32 for every channel.
            return 32;
        }


        private void WaitForDataQueueReady(AC_Ham.TraceDataEventArgs args, DspConst.CHANNEL_TYPE channelInex)
        {
            
            int queueSize = GetChannelQueueSize(channelInex);
            // Example: with 32 buffers queued, the loop polls every 5 ms; once a consumer dequeues
            // down to 31, the next poll returns.
            if (rawDspDataQueue[(int)channelInex].Count >= queueSize)
            {
                // The wait ends when this channel's queue-empty event is set, or at a timeout
                // check that finds a pending preset, room in the queue, or the command-processing
                // or configuration state; break and return act alike here because nothing follows
                // the loop.
                while (!QueueEmptyEvents[(int)channelInex].WaitOne(5, false))
                {
                    if (this.HamClass.GetSysControl().IsPresetPending)
                    {
                        return;
                    }
                    if (rawDspDataQueue[(int)channelInex].Count < queueSize)
                    {
                        return;
                    }

                    if (HamClass.GetStateController().State is CommandProcessingState)
                    {
                        return;
                    }

                    if (HamClass.GetStateController().State is ConfigurationState)
                    {
                        break;
                    }
                }
            }
        }

        private void LockandEnqueue(AC_Ham.TraceDataEventArgs args, DspConst.CHANNEL_TYPE channelInex)
        {
            rwLockRawDspData.AcquireWriterLock(-1);   //infinite for now.
            // The array reference itself is queued, so later changes to that array show up in the
            // queued entry.
            rawDspDataQueue[(int)channelInex].Enqueue(args.byteData);
            rwLockRawDspData.ReleaseWriterLock();
        }

        public void InputForwardData(float[] A1, float[] B1, float[] B2, int numPoints)
        {
            this.difClass.InputFowardData(A1, B1, B2, numPoints);
        }

        public void InputReverseData(float[] A2, float[] B1, float[] B2, int numPoints)
        {
            this.difClass.InputReverseData(A2, B1, B2, numPoints);
        }

        private IHardwareAbstraction ham = null;   // Hardware abstraction instance
        internal IHardwareAbstraction HamClass
        {
            get { return ham; }
            set { ham = value; }
        }
        #endregion

        #region Data members
        private Dictionary<int, System.Collections.Generic.Queue<Byte[]>> rawDspDataQueue = null;   // shared  queue for each channel
        private ReaderWriterLock rwLockRawDspData = null;    //lock for the shared queue; will be initialized in the constructor
        AutoResetEvent rawTraceEvent = new AutoResetEvent(false);
        private List<AutoResetEvent> queueEmptyEvents = null;
        public List<AutoResetEvent> QueueEmptyEvents
        {
            get { return queueEmptyEvents; }
        }
        #endregion

        #region Event Definition
        //passes info display coming from DIF to another assembly
        public event EventHandler<DspInfoEventArgs> DspInfoEvent;
        #endregion
    }
}
