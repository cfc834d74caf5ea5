using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.InteropServices;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using static AC_ManagedDspTypes.DspConst;
using AC_ManagedDspTypes;
using System.Diagnostics;
using VallaLio.Impl.StateMachine;
using AC_Ham;
using AC_IntCommonInterfaces;
using Microsoft.Win32.SafeHandles;

namespace VallaLio.Impl.HardwareAbstraction
{
    [Serializable]
    internal abstract class HardwareAbstractionClass : MarshalByRefObject, IHardwareAbstraction
    {
        /// <summary>
        /// Delegate for calling functions asychronously
        /// </summary>
        protected System.Action<int> action;

        /// <summary>
        /// Used here only by GetTracePoints, which draws each built point's yValue from it.
        /// </summary>
        protected Random rnd = new Random(); // created only for simulation of powers until OCM is ready.

        protected DspInterfaceClass dspInterface;

        /// <summary>
        /// Static, so every instance shares one handle; the instance AckReadyEvent property reads
        /// and replaces this shared value.
        /// </summary>
        protected static System.Threading.WaitHandle ackReadyEvent;

        /// <summary>
        /// Member variable to hold System Control Object
        /// </summary>
        protected ObneTec.ISystemControl sysCtrl;

        protected AC_Ham.CHamClassFactory hamFactory;

        public CHamClassFactory HamFactory
        {
            get { return hamFactory; }
            set { hamFactory = value; }
        }

        protected uint deviceIdx;
        public uint DeviceIdx
        {
            get { return deviceIdx; }
        }

        /// <summary>
        /// Member variable to hold state controller and ultimately to allow us to command state transitions 
        /// </summary>
        protected IStateController stateController;

        /// <summary>
        /// Starts at count 0 with a maximum of 1024; a Release that would push the count past 1024
        /// throws SemaphoreFullException.
        /// </summary>
        protected Semaphore traceDataEventWithSemaphore = new Semaphore(0, 1024);

        protected ReaderWriterLock rwLockRawDspData = new ReaderWriterLock();

        /// <summary>
        /// Keyed by channel number cast to int, each queue holding whole raw messages that
        /// FlushQueue dequeues. The constructor argument is only an initial capacity. Teardown sets
        /// this to null.
        /// </summary>
        protected Dictionary<int, Queue<byte[]>> rawDspDataQueue = new Dictionary<int, Queue<byte[]>>(DspInterfaceClass.NumberOfChannel);
        
        /// <summary>
        /// The 1000 is an initial capacity, not a limit; the Enqueue in OnDspInfoEvent and the
        /// Dequeue in FlushDspInfoQueue both run under dspInfoSyn.
        /// </summary>
        protected Queue<DspInfoEventArgs> DspInfoEventQueue = new Queue<DspInfoEventArgs>(1000);

        /// <summary>
        /// Win32 OpenEvent opens an already existing named event and yields an invalid handle when
        /// no event of that name can be opened.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        protected static extern SafeWaitHandle OpenEvent(uint dwDesiredAccess, bool bInheritHandle, string lpName);

        /// <summary>
        /// OnDspInfoEvent calls SignalDspInfoEvent on this after every enqueue, so it must be
        /// assigned before info messages arrive.
        /// </summary>
        protected DspChannelEventController dspChannelEventController;

        public DspChannelEventController ChannelEventController
        {
            get { return dspChannelEventController; }
        }

        internal HardwareAbstractionClass()
        {
        }

        protected ObneTec.ISystemControl SysCtrl
        {
            get { return sysCtrl; }
            set { sysCtrl = value; }
        }

        protected IStateController StateController
        {
            get { return stateController; }
            set { stateController = value; }
        }

        public WaitHandle AckReadyEvent
        {
            get { return ackReadyEvent; }
            set { ackReadyEvent = value; }
        }

        public Semaphore TraceEventWithSemaphore
        {
            get { return traceDataEventWithSemaphore; }
            set { traceDataEventWithSemaphore = value; }
        }


        #region Implementation of IDspResponseDispatchInterface
        public event EventHandler<DspDisplayInfoArgs<float>> DspInfoAsFloat;

        public event EventHandler<DspDisplayInfoArgs<Int32>> DspInfoAsInteger;

        public event EventHandler<DspDisplayInfoArgs<double>> DspInfoAsDouble;

        public event EventHandler<DspDisplayInfoArgs<object>> DspInfoAsObject;

        public event EventHandler<DspDisplayInfoArgs<ALC_VERIFY_FAIL_INFO>> DspAlcVerifyFailInfo;

        public event EventHandler<DspDisplayInfoArgs<LOCK_ERROR_INFO>> DspLockErrorInfo;

        public event EventHandler<DspDisplayInfoArgs<SELFTEST_INFO>> DspSelfTestInfo;

        public event EventHandler<DspDisplayInfoArgs<object>> DspFinalSelfTestInfo;

        public event EventHandler<DspDisplayInfoArgs<DspExtSrcDisplayInfo>> DspExtSrcInfo;

        public event EventHandler<DspDisplayInfoArgs<DspSweepTimeInfo>> DspSweepTimeInfo;

        internal ICommandQueue DspCommandQueue
        {
            get { return dspCommandQueue; }
            set { dspCommandQueue = value; }
        }
        #endregion //End of Implementation of IDspResponseDispatchInterface


        public void SetSysControl(ObneTec.ISystemControl sysControl)
        {
            SysCtrl = sysControl;
        }

        public ObneTec.ISystemControl GetSysControl()
        {
            return SysCtrl;
        }

        public ICommandQueue GetDspCommandQueue()
        {
            return DspCommandQueue;
        }

        public void SetStateController(IStateController ctrl)
        {
            StateController = ctrl;
        }

        /// <summary>
        /// Casts to the concrete StateController, so any other IStateController implementation set
        /// through SetStateController makes this throw InvalidCastException; a null controller
        /// comes back as null.
        /// </summary>
        public VallaLio.Impl.StateMachine.StateController GetStateController()
        {
            return (VallaLio.Impl.StateMachine.StateController)StateController;
        }

        /// <summary>
        /// Frees all resources used by HAM ...
        /// </summary>
        public void ClearRawDataQueueAndDetachEventListeners()
        {
            // Cleanup runs before the reference is dropped, so a second call finds null and skips
            // it.
            if (hamFactory != null)
            {
                hamFactory.Cleanup();
                hamFactory = null;
            }

            // With the dictionary gone, IsGotNewChannelData reports false for every channel and
            // ClearChannelQueue fails into its own catch.
            if (rawDspDataQueue != null)
                rawDspDataQueue = null;

            if (dspInterface != null)
            {
                // Removing newly created delegates works because delegates with the same target
                // and method compare equal, so the handlers previously attached to dspInterface
                // are the ones removed.
                dspInterface.DspInfoEvent -= new EventHandler<DspInfoEventArgs>(OnDspInfoEvent);
                dspInterface.DspWaitForPC -= new EventHandler(dspInterface_DspWaitForPC);
                dspInterface.DetachEventListeners();
                dspInterface = null;
            }
        }

        protected object dspInfoSyn = new object();

        protected object threadSynObject = new object();

        private EventHandler dspWaitForPC;

        protected ICommandQueue dspCommandQueue;
        #region Implementation of IDspInterfaceControl

        public event EventHandler DspWaitForPC
        {
            // Synchronized instance accessors lock on this object, so concurrent subscribe and
            // unsubscribe calls are serialized.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                dspWaitForPC += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                dspWaitForPC -= value;
            }
        }

        /// <summary>
        /// Re-raises the DSP interface's event with this object as sender and fresh EventArgs, so
        /// subscribers never see the original sender or arguments.
        /// </summary>
        protected void dspInterface_DspWaitForPC(object sender, EventArgs e)
        {
            if (dspWaitForPC != null)
                dspWaitForPC(this, new EventArgs());
        }

        #endregion  //Implementation of IDspInterfaceControl

        /// <summary>
        /// Parameters have the shape of WaitOrTimerCallback. After a 2 ms pause it flushes at most
        /// one message in either case; on timeout the count check only avoids taking the lock on an
        /// empty queue, since FlushDspInfoQueue checks again under the lock.
        /// </summary>
        internal void WaitDspInfoProc(Object state , bool timeOut)
        {
            const int procDelay = 2;
            Thread.Sleep(procDelay);
            if (!timeOut)
            {
                FlushDspInfoQueue();
            }
            else
            {
                if (DspInfoEventQueue.Count > 0)
                {
                    FlushDspInfoQueue();
                }
            }
        }

        /// <summary>
        /// Dispatches while still holding dspInfoSyn, so OnDspInfoEvent waits to enqueue until the
        /// message is decoded; subscribers run asynchronously, so only decoding happens under the
        /// lock. Three queued messages need three calls.
        /// </summary>
        public void FlushDspInfoQueue()
        {
            DspInfoEventArgs eIn = null;
            lock (dspInfoSyn)
            {
                if (IsGotDspInfoData())
                {
                    eIn = DspInfoEventQueue.Dequeue();
                    if (eIn != null)
                        DispatchDspInfoEvent(eIn);
                }
            }
        }

        /// <summary>
        /// Reads Count without locking; inside FlushDspInfoQueue it runs under dspInfoSyn, but from
        /// WaitDspInfoProc its answer can already be stale.
        /// </summary>
        public bool IsGotDspInfoData()
        {
            if (DspInfoEventQueue.Count > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// The param argument is not read; the factory call comes before the acknowledge event
        /// setup.
        /// </summary>
        protected void InitDspBoard(int param)
        {
            HamFactory.GetMsgDriverInterface(); // driver4.Dll is initilzed at startup but in case it needs to be initialized separately

            // create Acknowledge ready event for dsp 
            InitAckReadyEvent();
        }
        protected static void InitAckReadyEvent()
        {
        }
        /// <summary>
        /// Runs whatever delegate is in action with argument 0, so action must be assigned first.
        /// </summary>
        public void InitDspBoard()
        {
            action(0);
        }

        #region Functions that would perhaps be passed to Ham factory and then to HAM, but not important, are a little frivlous, are not defined in the interface, or deal with raw data
        /// <summary>
        /// Copies exactly Marshal.SizeOf(anytype) bytes into unmanaged memory and marshals a
        /// structure from them. For a 16-byte struct, a 20-byte array uses its first 16 bytes and a
        /// 10-byte array throws "Size too small".
        /// </summary>
        protected static object RawDeserialize(Byte[] rawdatas, Type anytype)
        {
            int rawsize = Marshal.SizeOf(anytype);
            if (rawsize > rawdatas.Length)
                throw (new Exception("Size too small"));
            IntPtr buffer = Marshal.AllocHGlobal(rawsize);
            Marshal.Copy(rawdatas, 0, buffer, rawsize);
            object retobj = Marshal.PtrToStructure(buffer, anytype);
            Marshal.FreeHGlobal(buffer);
            return retobj;
        }
        #endregion //Functions that would perhaps be passed to Ham factory and then to DspInterfaceClass : HAM, but not important, are a little frivolous, are not defined in the interface, or deal with raw data

        /// <summary>
        /// Clears under the channel's SynObject, the lock ParseSingleChannelData tries for, so a
        /// clear never overlaps a parse of that channel. Every exception is kept in
        /// m_DummyExceptionBucket and not rethrown: an unknown channel, a channel that is not a
        /// VallaLio Channel (lock on null throws ArgumentNullException), a null dictionary or a
        /// missing key. Nothing happens when SysCtrl is null.
        /// </summary>
        public void ClearChannelQueue(ObneTec.MTEnum.ChannelEnum channel)
        {
            try
            {
                if (SysCtrl != null)
                {
                    ObneTec.IChannel chan = SysCtrl.ChannelCollection[channel];
                    Channel chanl = chan as VallaLio.Impl.Channel;
                    lock (chanl.SynObject)
                    {
                        rawDspDataQueue[(int)channel].Clear();
                    }//End lock
                }
            }
            catch (Exception ex)
            {
                m_DummyExceptionBucket = ex;
            }
        }

        /// <summary>
        /// Holds only the most recent exception caught by ClearChannelQueue, replaced on each
        /// failure.
        /// </summary>
        protected System.Exception m_DummyExceptionBucket = null;

        /// <summary>
        /// Handles at most one queued trace message per call and returns false on every path,
        /// success included, so the return value carries no result. If another thread holds the
        /// channel's SynObject it returns at once instead of waiting. Exceptions other than
        /// ArgumentNullException from FlushQueue, such as the out-of-range port, and the
        /// NullReferenceException for a null callback, leave this method.
        /// </summary>
        public bool ParseSingleChannelData(Channel channel, PostProcessingDelegate postProcessingCallBack)
        {
            // if there is new data for the channel being processed...
            if (IsGotNewChannelData(channel.ChannelNumber))
            {
                // get data...
                TRACE_HEAD traceHeader = new TRACE_HEAD();

                // A channel whose current application is not an ApplicationBase throws
                // InvalidCastException here, before any message is dequeued.
                ApplicationBase appl      = (ApplicationBase)channel.CurrentApplication;
                ChannelData     wChan     = appl.ChannelComponents.ChannelData;

                var channelNumber = (int)channel.ChannelNumber;
                int i = rawDspDataQueue[channelNumber].Count;

                if (rawDspDataQueue[channelNumber].Count > 0)
                {
                    // TryEnter without a timeout, so a busy channel is skipped for this pass and
                    // its message stays queued.
                    if( !Monitor.TryEnter(channel.SynObject) )
                        return false;
                    try
                    {
                        FlushQueue(channel.ChannelNumber, ref traceHeader, ref wChan);
                    }
                    catch (ArgumentNullException )
                    {
                        return false;
                    }
                    finally
                    {
                        // unlock channel, also when FlushQueue throws
                        Monitor.Exit(channel.SynObject);
                    }

                    // dsp port numbers 0 & 1 are really to be looked at only in case of FOR0
                    // Unfortunately port numbers are  not consistent all the way from dsp to tsc
                    ObneTec.MTEnum.PortNumberEnum refportNumber = (ObneTec.MTEnum.PortNumberEnum)traceHeader.Refchannel;

                    // hack# as FOR2 reports it's data as ref channel
                    // in simulation mode ports, the tracehedaer.refchannel is not in the range of 0..3 like expected. So need this correction code

                    if ( this.SysCtrl.IsSimulationMode && !this.SysCtrl.Configuration.IsExternalPortsTestSetOn && refportNumber > ObneTec.MTEnum.PortNumberEnum.Port_1 )
                        refportNumber = ObneTec.MTEnum.PortNumberEnum.Port_0;
                    // RefChannel and the DspParams slot use the raw Refchannel value cast to
                    // PortNumberEnum, not the trPort mapping FlushQueue uses to decide where
                    // points are stored.
                    wChan.RefChannel = refportNumber;

                    // If FlushQueue found the queue already empty, traceHeader is still the
                    // default struct, so this and the copies below write zero values; any positive
                    // Synchronize_Display sets the flag.
                    if (traceHeader.Synchronize_Display > 0)
                        wChan.DspParams[refportNumber].SynchronizeDisplay = true;
                    else 
                        wChan.DspParams[refportNumber].SynchronizeDisplay = false;
                    // Header indices are cast to uint and copied as-is; PointCount is taken from
                    // spare1.
                    wChan.DspParams[refportNumber].TraceStartIndex = (uint)traceHeader.TraceStartIndex;
                    wChan.DspParams[refportNumber].TraceStopIndex = (uint)traceHeader.TraceStopIndex;
                    wChan.DspParams[refportNumber].PwrSwp_FreqIndex = (uint)traceHeader.PwrSwp_FreqIdx;
                    wChan.DspParams[refportNumber].PointCount = (int)traceHeader.spare1;
                    wChan.DspParams[refportNumber].MeasTranslationParam = traceHeader.MeasTranslationParam;
                    wChan.DspParams[refportNumber].DCParam = traceHeader.DC_Param;
                    wChan.DspParams[refportNumber].MtSweepCount = traceHeader.SweepCount;

                    // Runs after DspParams are updated and after the channel lock is released.
                    InvokePostProcessing(postProcessingCallBack);
                    // Every model except VMC204 and VMC206 yields for 1 ms after post-processing.
                    if (SysCtrl.NIVNAModel != ObneTec.MTEnum.NIVNAModel.VMC204 && SysCtrl.NIVNAModel != ObneTec.MTEnum.NIVNAModel.VMC206)
                    {
                        Thread.Sleep(1);
                    }
                    // One threshold, read for CHAN_NP, applies to every channel; with a threshold
                    // of 1024 and 1023 messages left, the channel's QueueEmptyEvents entry is set.
                    int channelQueueSize = DspInterfaceClass.GetChannelQueueSize(DspConst.CHANNEL_TYPE.CHAN_NP);
                    if (rawDspDataQueue != null)
                    {
                        if (rawDspDataQueue[(int)channel.ChannelNumber].Count < channelQueueSize)
                            dspInterface.QueueEmptyEvents[(int)channel.ChannelNumber].Set();
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns 1024 for any channel; ParseSingleChannelData takes its threshold from
        /// DspInterfaceClass.GetChannelQueueSize instead.
        /// </summary>
        protected int GetChannelQueueSize(ObneTec.MTEnum.ChannelEnum channelInex)
        {
            return 1024;
        }

        /// <summary>
        /// Dequeues one message and reads PCMSG_HEADER, then TRACE_HEAD (returned through
        /// traceHeader), then one TRACE_PER_POINT per index. An empty queue returns with
        /// traceHeader untouched; a null entry throws ArgumentNullException, which
        /// ParseSingleChannelData turns into false.
        /// </summary>
        protected void FlushQueue(ObneTec.MTEnum.ChannelEnum channel, ref TRACE_HEAD traceHeader, ref ChannelData chData)
        {
            // lock & remove from queue...
            byte[] rawData;
            // Locks the channel's own queue object, then takes the reader lock with an infinite
            // timeout; both are released before parsing, so only the dequeue is held under them.
            lock ((rawDspDataQueue[(int)channel]))
            {
                rwLockRawDspData.AcquireReaderLock(-1);
                if (rawDspDataQueue[(int)channel].Count <= 0)
                {
                    rwLockRawDspData.ReleaseReaderLock();
                    return;
                }
                rawData = rawDspDataQueue[(int)channel].Dequeue();
                rwLockRawDspData.ReleaseReaderLock();
            }

            // NOTE:  Even below, can get rawData as null !
            if (rawData == null)
            {
                throw new ArgumentNullException(" raw data is null");
            }

            // get the trace data...
            MemoryStream m = new MemoryStream(rawData);
            BinaryReader rdr = new BinaryReader(m);
            PCMSG_HEADER rawHeader = new PCMSG_HEADER();
            // Each ParseObject call advances the reader by its struct's marshaled size, so the
            // call order must follow the message layout.
            ParseObject<PCMSG_HEADER>(rdr, ref rawHeader);
            ParseObject<TRACE_HEAD>(rdr, ref traceHeader);
            ObneTec.MTEnum.PortNumberEnum trPort;
            // Maps the board's PORT1 and PORT2 to the slots of port 1 (Port_0) and port 2 (Port_2)
            // that the S-parameters read, PORT3 and PORT4 to Port_2 and Port_3; any other value
            // throws out of this method, and so out of ParseSingleChannelData, which only catches
            // ArgumentNullException.
            switch (traceHeader.Refchannel)
            {
                case DspConst.PORT_NUM_TYPE.PORT1:
                    trPort = ObneTec.MTEnum.PortNumberEnum.Port_0;
                    break;
                case DspConst.PORT_NUM_TYPE.PORT2:
                    trPort = ObneTec.MTEnum.PortNumberEnum.Port_2;
                    break;
                case DspConst.PORT_NUM_TYPE.PORT3:
                    trPort = ObneTec.MTEnum.PortNumberEnum.Port_2;
                    break;
                case DspConst.PORT_NUM_TYPE.PORT4:
                    trPort = ObneTec.MTEnum.PortNumberEnum.Port_3;
                    break;
                default:
                    throw new Exception("Port number out of range error");
            }


            // Each Dsp returns data for the ref port, so we simply store all of the data starting with that port number.
            try
            {
                // GetPortData swallows failures inside its own loop, so only an exception before
                // that loop, such as looking up the port's list, reaches this log entry.
                GetPortData(traceHeader, chData, rdr, trPort);
            }
            catch (Exception)
            {
                MtELWrapper.WriteErrorToEventLog("StopIndex is greater then tracePoint.Count");
            }
        }

        /// <summary>
        /// Overwrites existing entries by index, stop included, so the list must already hold
        /// stop+1 entries; start 2 and stop 4 write entries 2, 3 and 4 from three point records.
        /// The first failure (index beyond Count, stream too short) ends the loop silently, keeping
        /// points already written.
        /// </summary>
        protected void GetPortData(TRACE_HEAD traceHeader, ChannelData chData, BinaryReader rdr, ObneTec.MTEnum.PortNumberEnum portNumber)
        {
            List<TracePoint> tracePoints = chData.TracePoints[portNumber];

            try
            {
                for (uint index = traceHeader.TraceStartIndex; index <= traceHeader.TraceStopIndex; index++)
                {
                    tracePoints[(int)(index)] = GetTracePoints(rdr);
                }
            }
            catch (System.Exception )
            {
                
            }
        }


        /// <summary>
        /// Copies from start up to but not including stop, capped at the destination's Count; start
        /// 0, stop 10 and a 6-entry destination copy entries 0 to 5. Unlike GetPortData the stop
        /// index is excluded, and the same TracePoint objects end up in both lists.
        /// </summary>
        protected void DupicatePortData(TRACE_HEAD traceHeader, ChannelData chData, ObneTec.MTEnum.PortNumberEnum srcPort, ObneTec.MTEnum.PortNumberEnum desPort)
        {
            List<TracePoint> srcTracePoints = chData.TracePoints[srcPort];
            List<TracePoint> desTracePoints = chData.TracePoints[desPort];

            uint size = traceHeader.TraceStopIndex;
            if (size > desTracePoints.Count)
                size = (uint)desTracePoints.Count;
            for (uint index = traceHeader.TraceStartIndex; index < size; index++)
            {
                // get a point...and set it for the other port..
                desTracePoints[(int)index] = srcTracePoints[(int)index];
             }
        }

        /// <summary>
        /// A null callback throws NullReferenceException instead of being skipped.
        /// </summary>
        protected static void InvokePostProcessing(PostProcessingDelegate postProcessingCallBack)
        {
            if (postProcessingCallBack != null)
                postProcessingCallBack();
            else
                throw (new NullReferenceException("PostProcessingDelegate null"));
        }

        /// <summary>
        /// Same result as ParseObject&lt;TRACE_HEAD&gt;; the preallocated array is discarded in
        /// favour of the ReadBytes result.
        /// </summary>
        protected void ParseTraceHeader(BinaryReader rdr, ref TRACE_HEAD traceHeader)
        {
            byte[] bytes = new byte[Marshal.SizeOf(typeof(TRACE_HEAD))];
            bytes = rdr.ReadBytes(Marshal.SizeOf(typeof(TRACE_HEAD)));
            traceHeader = (TRACE_HEAD)RawDeserialize(bytes, traceHeader.GetType());
        }

        /// <summary>
        /// Reads one TRACE_PER_POINT from the stream. A TracePoint is built only for Vesuvius and
        /// Krakatoa; every other model gets null, which is still stored in the list.
        /// </summary>
        private TracePoint GetTracePoints(BinaryReader rdr)
        {
            int trpntlen = Marshal.SizeOf(typeof(TRACE_PER_POINT));
            byte[] bytes = new byte[trpntlen];
            // At the end of the stream ReadBytes returns fewer bytes, and RawDeserialize then
            // throws.
            bytes = rdr.ReadBytes(Marshal.SizeOf(typeof(TRACE_PER_POINT)));
            TRACE_PER_POINT trpnt = new TRACE_PER_POINT();
            trpnt = (TRACE_PER_POINT)RawDeserialize(bytes, trpnt.GetType());

            // create a TracePoint from these parts...
            TracePoint tp = null;
            // The model is read from SysCtrl for every point, so SysCtrl must be set before trace
            // parsing.
            if (SysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.Vesuvius || SysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.Krakatoa)
            {
                tp = new TracePoint(trpnt.a1, trpnt.a2, trpnt.b1, trpnt.b2, trpnt.dc1, trpnt.dc2);
                tp.measurementDirection = trpnt.measurementDirection;
                tp.gainSettingBitmap = trpnt.gainSettingBitmap;
            }

            // Next(-25, 25) yields -25 to 24, so after negation yValue lies between -24 and 25.
            float yVal = -rnd.Next(-25, 25);
            if (tp != null)
            {
                tp.yValue = yVal;
                return tp;
            }
            else
                return null;
        }

        /// <summary>
        /// Returns through ref so callers can fill a struct field in place, as DispatchDspInfoEvent
        /// does with dispArg.m_Value; a short stream makes RawDeserialize throw "Size too small".
        /// </summary>
        protected void ParseObject<T>(BinaryReader rdr, ref T result) where T : struct
        {
            int trpntlen = Marshal.SizeOf(typeof(T));
            byte[] bytes = new byte[trpntlen];
            bytes = rdr.ReadBytes(Marshal.SizeOf(typeof(T)));
            result = (T)RawDeserialize(bytes, typeof(T));
        }

        #region Implementation of IDspResponseDispatchInterface

        public void StartSweep(int channel)
        {
            // Pure pass-through; after teardown dspInterface is null and this throws
            // NullReferenceException.
            dspInterface.StartSweep(channel);
        }

        public void StopSweep(int channel)
        {
            dspInterface.StopSweep(channel);
        }

        #endregion

        public bool EndParseSingleChannelData(int channel)
        {
            // Every call throws.
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// False after teardown; a channel without a queue entry throws KeyNotFoundException.
        /// </summary>
        public bool IsGotNewChannelData(ObneTec.MTEnum.ChannelEnum channel)
        {
            if (rawDspDataQueue != null)
            {
                if (rawDspDataQueue[(int)channel].Count > 0)
                    return true;
                else
                    return false;
            }
            else
            {
                return false;
            }
        }

        public IDspChannelCollection DspChannelCollection
        {
            // Both properties ask the factory on every read and throw NullReferenceException after
            // teardown has cleared it.
            get { return HamFactory.GetDspChannelCollection(); }
        }

        public IDspSystemChannel DspSystemChannel
        {
            get { return hamFactory.GetDspSystemChannel(); }
        }
        #region DspInfoQueue dispatch methods

        /// <summary>
        /// True for the power, user-switch, zero and OPC display ids, including their in-cal
        /// variants.
        /// </summary>
        protected bool IsExternalSrcMsg(UInt32 id)
        {
            bool result = false;
            switch (id)
            {
                case (uint)DIF_INFO_DISPLAY_ID.DSI_PW_INCAL:
                    {
                        result = true;
                        break;
                    }
                case (uint)DIF_INFO_DISPLAY_ID.DSI_PW:
                    {
                        result = true;
                        break;
                    }
                case (uint)DIF_INFO_DISPLAY_ID.DSI_USER_SWITCH:
                    {
                        result = true;
                        break;
                    }
                case (uint)DIF_INFO_DISPLAY_ID.DSI_USER_SWITCH_INCAL:
                    {
                        result = true;
                        break;
                    }
                case (uint)DIF_INFO_DISPLAY_ID.DSI_FZRO:
                    {
                        result = true;
                        break;
                    }
                case (uint)DIF_INFO_DISPLAY_ID.DSI_FZRO_INCAL:
                    {
                        result = true;
                        break;
                    }
                case (uint)DIF_INFO_DISPLAY_ID.DSI_OPC_CMD:
                    {
                        result = true;
                        break;
                    }
                case (uint)DIF_INFO_DISPLAY_ID.DSI_OPC_CMD_INCAL:
                    {
                        result = true;
                        break;
                    }

                default:
                    {
                        result = false;
                        break;
                    }
            }

            return result;
        }
        protected void OnDspInfoEvent(object sender, DspInfoEventArgs eIn)
        {
            // Under dspInfoSyn, as the Dequeue in FlushDspInfoQueue is.
            lock (dspInfoSyn)
            {
                DspInfoEventQueue.Enqueue(eIn);
            }
            ChannelEventController.SignalDspInfoEvent();
        }

        /// <summary>
        /// The branch order matters. Status values are tested first, then the external-source and lock-fail ids, then
        /// sweep time, and only then the value type. A message matching an earlier branch is never
        /// raised on a later event.
        /// </summary>
        protected void DispatchDspInfoEvent(DspInfoEventArgs eIn)
        {
            MemoryStream m = new MemoryStream(eIn.byteData);
            BinaryReader rdr = new BinaryReader(m);
            PCMSG_HEADER rawHeader = new PCMSG_HEADER();
            ParseObject<PCMSG_HEADER>(rdr, ref rawHeader);
            // Status is tested before id, so a self-test status message with an external-source id
            // still goes to DspFinalSelfTestInfo.
            if (rawHeader.m_Status == (int)STATUS_TYPE.STATUS_INFO_DISP || rawHeader.m_Status == (int)STATUS_TYPE.STATUS_INFO_DISP_INCAL)
            {
                DspDisplayInfoArgs<object> dispArg = new DspDisplayInfoArgs<object>();
                // Only a placeholder object is sent; no body bytes are read for this status.
                dispArg.m_Value = new object();
                dispArg.m_Id = (DIF_INFO_DISPLAY_ID)rawHeader.m_Id;
                dispArg.m_Status = (STATUS_TYPE)rawHeader.m_Status;

                FireDspInfoEvent(DspFinalSelfTestInfo, dispArg, new AsyncCallback(DspInfoCompleted<object>));
            }
            else if (rawHeader.m_Status == (int)STATUS_TYPE.STATUS_CALSELFTEST || rawHeader.m_Status == (int)STATUS_TYPE.STATUS_CALSELFTEST_INCAL)
            {
                DspDisplayInfoArgs<SELFTEST_INFO> dispArg = new DspDisplayInfoArgs<SELFTEST_INFO>();
                // The self-test body is read directly after the header.
                ParseObject<SELFTEST_INFO>(rdr, ref dispArg.m_Value);
                dispArg.m_Id = (DIF_INFO_DISPLAY_ID)rawHeader.m_Id;
                dispArg.m_Status = (STATUS_TYPE)rawHeader.m_Status;

                FireDspInfoEvent(DspSelfTestInfo, dispArg, new AsyncCallback(DspInfoCompleted<SELFTEST_INFO>));
            }
            else if (rawHeader.m_Status == (int)STATUS_TYPE.STATUS_VERIFYALC ) 
            {
                DspDisplayInfoArgs<ALC_VERIFY_FAIL_INFO> dispArg = new DspDisplayInfoArgs<ALC_VERIFY_FAIL_INFO>();
                ParseObject<ALC_VERIFY_FAIL_INFO>(rdr, ref dispArg.m_Value);
                dispArg.m_Id = (DIF_INFO_DISPLAY_ID)rawHeader.m_Id;
                dispArg.m_Status = (STATUS_TYPE)rawHeader.m_Status;
                FireDspInfoEvent(DspAlcVerifyFailInfo, dispArg, new AsyncCallback(DspInfoAsAlcVerifyInfoCompleted));
            }
            else if (IsExternalSrcMsg(rawHeader.m_Id))
            {
                // we need to place constraints here to enforce storage of proper srcnum and value, and also generalInfo  a little better than in the past...
                DspDisplayInfoArgs<DspExtSrcDisplayInfo> dispArg = new DspDisplayInfoArgs<DspExtSrcDisplayInfo>();
                dispArg.m_Value = new DspExtSrcDisplayInfo();
                dispArg.m_Value.channelNum = rawHeader.m_channel_Num;
                dispArg.m_Id = (DIF_INFO_DISPLAY_ID)rawHeader.m_Id;
                // The source number is carried in the header's m_Value rather than in the body.
                dispArg.m_Value.srcNum = (EXTERNAL_SRCS)rawHeader.m_Value;
                dispArg.m_Status = (STATUS_TYPE)rawHeader.m_Status;
                dispArg.m_Value.generalInfo = new GENERAL_INFO();
                dispArg.m_Value.subStatus = (SUB_STATUS_TYPE)rawHeader.m_SubStatus;
                // The body is parsed only for informational sub-status; otherwise generalInfo
                // stays a default GENERAL_INFO.
                if (rawHeader.m_SubStatus == (UInt32)SUB_STATUS_TYPE.STATUS_INFORMATIONAL)
                {
                    ParseObject<GENERAL_INFO>(rdr, ref dispArg.m_Value.generalInfo);
                }
                FireDspInfoEvent(DspExtSrcInfo, dispArg, new AsyncCallback(DspInfoAsExtSrcInfoCompleted));
            }
            else if (rawHeader.m_Id == (UInt32)DIF_INFO_DISPLAY_ID.DSI_LCKFAIL)
            {
                DspDisplayInfoArgs<LOCK_ERROR_INFO> dispArg = new DspDisplayInfoArgs<LOCK_ERROR_INFO>();
                ParseObject<LOCK_ERROR_INFO>(rdr, ref dispArg.m_Value);
                dispArg.m_Id = (DIF_INFO_DISPLAY_ID)rawHeader.m_Id;
                dispArg.m_Status = (STATUS_TYPE)rawHeader.m_Status;
                FireDspInfoEvent(DspLockErrorInfo, dispArg, new AsyncCallback(DspInfLockErrorInfoCompleted));
            }
            else if (rawHeader.m_Status == (int)STATUS_TYPE.STATUS_SWEEP_TIME_INFO)
            {
                DspDisplayInfoArgs<DspSweepTimeInfo> dispArg = new DspDisplayInfoArgs<DspSweepTimeInfo>();
                dispArg.m_Value = new DspSweepTimeInfo();
                dispArg.m_Value.channelNum = rawHeader.m_channel_Num;
                dispArg.m_Id = (DIF_INFO_DISPLAY_ID)rawHeader.m_Id;
                dispArg.m_Status = (STATUS_TYPE)rawHeader.m_Status;
                dispArg.m_Value.generalInfo = new GENERAL_INFO();
                dispArg.m_Value.subStatus = (SUB_STATUS_TYPE)rawHeader.m_SubStatus;
                if (rawHeader.m_SubStatus == (UInt32)SUB_STATUS_TYPE.STATUS_INFORMATIONAL)
                {
                    ParseObject<GENERAL_INFO>(rdr, ref dispArg.m_Value.generalInfo);
                }
                FireDspInfoEvent(DspSweepTimeInfo, dispArg, new AsyncCallback(DspInfoAsSweepTimeInfoCompleted));
            }
            else if (rawHeader.m_Value_Type == DSP_DATA_TYPE.TYPE_VOID)
            {
                {
                    DspDisplayInfoArgs<object> dispArg = new DspDisplayInfoArgs<object>();
                    dispArg.channelNum = rawHeader.m_channel_Num;
                    dispArg.m_Id = (DIF_INFO_DISPLAY_ID)rawHeader.m_Id;
                    dispArg.m_Status = (STATUS_TYPE)rawHeader.m_Status;
                    dispArg.m_Value = rawHeader.m_Value;

                    FireDspInfoEvent(DspInfoAsObject, dispArg, new AsyncCallback(DspInfoAsObjectCompleted));
                }
            }
            else if (rawHeader.m_Value_Type == DSP_DATA_TYPE.TYPE_DOUBLE)
            {
                {
                    DspDisplayInfoArgs<double> dispArg = new DspDisplayInfoArgs<double>();
                    dispArg.channelNum = rawHeader.m_channel_Num;
                    dispArg.m_Id = (DIF_INFO_DISPLAY_ID)rawHeader.m_Id;
                    dispArg.m_Status = (STATUS_TYPE)rawHeader.m_Status;
                    dispArg.m_Value = rawHeader.m_Value;

                    FireDspInfoEvent(DspInfoAsDouble, dispArg, new AsyncCallback(DspInfoAsDoubleCompleted));
                }
            }
            else if (rawHeader.m_Value_Type == DSP_DATA_TYPE.TYPE_FLOAT)
            {
                {
                    DspDisplayInfoArgs<float> dispArg = new DspDisplayInfoArgs<float>();
                    dispArg.channelNum = rawHeader.m_channel_Num;
                    dispArg.m_Id = (DIF_INFO_DISPLAY_ID)rawHeader.m_Id;
                    dispArg.m_Status = (STATUS_TYPE)rawHeader.m_Status;
                    dispArg.m_Value = rawHeader.m_Value;

                    FireDspInfoEvent(DspInfoAsFloat, dispArg, new AsyncCallback(DspInfoAsFloatCompleted));
                }
            }
            else if (rawHeader.m_Value_Type == DSP_DATA_TYPE.TYPE_INT)
            {
                {
                    DspDisplayInfoArgs<Int32> dispArg = new DspDisplayInfoArgs<Int32>();
                    dispArg.channelNum = rawHeader.m_channel_Num;
                    dispArg.m_Id = (DIF_INFO_DISPLAY_ID)rawHeader.m_Id;
                    dispArg.m_Status = (STATUS_TYPE)rawHeader.m_Status;
                    // Only the integer branch passes both sub-status fields to subscribers.
                    dispArg.m_SubStatus = (SUB_STATUS_TYPE)rawHeader.m_SubStatus;
                    dispArg.m_SubStatus2 = rawHeader.m_SubStatus2;
                    dispArg.m_Value = (Int32)rawHeader.m_Value;

                    FireDspInfoEvent(DspInfoAsInteger, dispArg, new AsyncCallback(DspInfoAsIntegerCompleted));
                }
            }
        }

        #region DspInfoEvent dispatch complete methods
        /// <summary>
        /// Each completion callback recovers the handler from the AsyncResult and calls EndInvoke,
        /// which rethrows any exception the handler threw. This generic version uses a direct cast,
        /// so a mismatched delegate throws InvalidCastException.
        /// </summary>
        protected void DspInfoCompleted<T>(IAsyncResult asyncResult)
        {
            AsyncResult ret = (AsyncResult)asyncResult;
            EventHandler<DspDisplayInfoArgs<T>> del =
                (EventHandler<DspDisplayInfoArgs<T>>)ret.AsyncDelegate;

            del.EndInvoke(asyncResult);
        }

        protected void DspInfoAsObjectCompleted(IAsyncResult asyncResult)
        {
            AsyncResult ret = (AsyncResult)asyncResult;
            EventHandler<DspDisplayInfoArgs<object>> del = ret.AsyncDelegate as EventHandler<DspDisplayInfoArgs<object>>;

            del.EndInvoke(asyncResult);
        }

        /// <summary>
        /// This and the sweep-time, integer and float callbacks trace the exception message and
        /// continue; the object, double, ALC-verify and lock-error callbacks let it escape the
        /// callback.
        /// </summary>
        protected void DspInfoAsExtSrcInfoCompleted(IAsyncResult asyncResult)
        {
            try
            {
                AsyncResult ret = (AsyncResult)asyncResult;
                EventHandler<DspDisplayInfoArgs<DspExtSrcDisplayInfo>> del = ret.AsyncDelegate as EventHandler<DspDisplayInfoArgs<DspExtSrcDisplayInfo>>;
                del.EndInvoke(asyncResult);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
            }
        }

        protected void DspInfoAsSweepTimeInfoCompleted(IAsyncResult asyncResult)
        {
            try
            {
                AsyncResult ret = (AsyncResult)asyncResult;
                EventHandler<DspDisplayInfoArgs<DspSweepTimeInfo>> del = ret.AsyncDelegate as EventHandler<DspDisplayInfoArgs<DspSweepTimeInfo>>;
                del.EndInvoke(asyncResult);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
            }
        }

        protected void DspInfoAsIntegerCompleted(IAsyncResult asyncResult)
        {
            try
            {
                AsyncResult ret = (AsyncResult)asyncResult;
                EventHandler<DspDisplayInfoArgs<Int32>> del = ret.AsyncDelegate as EventHandler<DspDisplayInfoArgs<Int32>>;
                del.EndInvoke(asyncResult);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
            }
        }


        protected void DspInfoAsFloatCompleted(IAsyncResult asyncResult)
        {
            try
            {
                AsyncResult ret = (AsyncResult)asyncResult;
                EventHandler<DspDisplayInfoArgs<float>> del = ret.AsyncDelegate as EventHandler<DspDisplayInfoArgs<float>>;
                del.EndInvoke(asyncResult); // This tends to crash on a return thread. We need to see if they even care.
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
            }
        }

        protected void DspInfoAsDoubleCompleted(IAsyncResult asyncResult)
        {
            AsyncResult ret = (AsyncResult)asyncResult;
            EventHandler<DspDisplayInfoArgs<double>> del = ret.AsyncDelegate as EventHandler<DspDisplayInfoArgs<double>>;

            del.EndInvoke(asyncResult);
        }
        protected void DspInfoAsAlcVerifyInfoCompleted(IAsyncResult asyncResult)
        {
            AsyncResult ret = (AsyncResult)asyncResult;
            EventHandler<DspDisplayInfoArgs<ALC_VERIFY_FAIL_INFO>> del = ret.AsyncDelegate as EventHandler<DspDisplayInfoArgs<ALC_VERIFY_FAIL_INFO>>;

            del.EndInvoke(asyncResult);
        }

        protected void DspInfLockErrorInfoCompleted(IAsyncResult asyncResult)
        {
            AsyncResult ret = (AsyncResult)asyncResult;
            EventHandler<DspDisplayInfoArgs<LOCK_ERROR_INFO>> del = ret.AsyncDelegate as EventHandler<DspDisplayInfoArgs<LOCK_ERROR_INFO>>;

            del.EndInvoke(asyncResult);
        }
        #endregion // DspInfoEvent dispatch complete methods

        #region DispatchDspInfoEvent supporting methods
        /// <summary>
        /// BeginInvoke needs a single-target delegate, so each subscriber is started separately;
        /// all receive the same args object and a null async state. The invocation list is fixed
        /// when the event value is passed in, and delegate BeginInvoke requires the .NET Framework
        /// runtime.
        /// </summary>
        protected void FireDspInfoEvent<T>(EventHandler<DspDisplayInfoArgs<T>> del, DspDisplayInfoArgs<T> args, AsyncCallback callBack)
        {
            if (del != null)
            {
                Delegate[] delList = del.GetInvocationList();
                EventHandler<DspDisplayInfoArgs<T>> tDel;
                foreach (Delegate dele in delList)
                {
                    tDel = (EventHandler<DspDisplayInfoArgs<T>>)dele;
                    tDel.BeginInvoke(this, args, callBack, null);
                }
            }
        }
        #endregion //DispatchDspInfoEvent supporting methods
        #endregion //DspInfoQueue dispatch methods

        #region Additional properties that I invented
        public bool isSimulationMode
        {
            // These three properties query the factory on each read and throw
            // NullReferenceException after teardown.
            get { return hamFactory.IsSimulationMode(); }
        }

        public bool useFakeMeasData
        {
            get { return hamFactory.IsFakeMeasData(); }
        }

        public bool bypassPhaseLckCheck
        {
            get { return hamFactory.IsBypassPhaseLckCheck(); }
        }


        public void InputForwardData(float[] A1, float[] B1, float[] B2, int numPoints)
        {
            // Arrays and count go through unchanged; dspInterface must be set.
            dspInterface.InputForwardData(A1, B1, B2, numPoints);
        }

        public void InputReverseData(float[] A2, float[] B1, float[] B2, int numPoints)
        {
            dspInterface.InputReverseData(A2, B1, B2, numPoints);
        }

        #endregion Additional properties that I invented

    }


}
