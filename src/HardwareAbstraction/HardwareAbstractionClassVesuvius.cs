/*
 * Builds the hardware abstraction for one Vesuvius-type device in the same order as the Krakatoa
 * constructor, differing only in its use of HamClassFactoryVesuvius. The index, action, command
 * queue and per-channel raw data queues come first, then the DSP interface, which receives the
 * queue map and its lock, then the event controller and the event subscriptions.
 */
using System;
using System.Collections.Generic;
using AC_ManagedDspTypes;
using ObneTec;
using VallaLio.Impl.ActionClass;
using System.Threading;
using ObneTec.VNAException;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace VallaLio.Impl.HardwareAbstraction
{
    internal class HardwareAbstractionClassVesuvius : HardwareAbstractionClass
    {
        internal HardwareAbstractionClassVesuvius(uint idx)
        {
            deviceIdx = idx;

            action = new Action<int>(this.InitDspBoard);
            dspCommandQueue = new DSPCommandQueue();

            int PCMSG_HEADER_bytes = Marshal.SizeOf(typeof(DspConst.PCMSG_HEADER));

            // construct for each channel raw DSP data queue, for temporal viewing purposes
            for (int channel = 0; channel < DspInterfaceClass.NumberOfChannel; ++channel)
            {
                Queue<byte[]> q = new Queue<byte[]>(1024);
                // Keys are the channel numbers 0 to NumberOfChannel - 1; 1024 is only a starting
                // capacity, not a limit.
                this.rawDspDataQueue.Add((ushort)channel, q);
            }

            try
            {
                this.hamFactory = new AC_Ham.HamClassFactoryVesuvius();
                this.dspInterface = new DspInterfaceClass(this.rawDspDataQueue, this.rwLockRawDspData, this);
                this.dspInterface.DspInfoEvent += new EventHandler<AC_Ham.DspInfoEventArgs>(OnDspInfoEvent);
            }
            catch (Exception err)
            {
                System.Diagnostics.Trace.WriteLine(err.Message);
                // Rethrows with the original stack after tracing the message.
                throw;
            }

            this.dspChannelEventController = new DspChannelEventController(this);

            ChannelEventController.RegisterDspInfoEvent(new WaitOrTimerCallback(WaitDspInfoProc));

            this.dspInterface.DspWaitForPC += new EventHandler(dspInterface_DspWaitForPC);
        }

    }
}
