/*
 * Declares a session with its creation time, device and session ids, system control, hardware
 * layer, scheduler, per-channel raw data and a mutex release call.
 */
using System;
using System.Collections.Generic;

namespace VallaLio.Impl
{
    internal interface ISessionObj
    {
        DateTime CreationTime { get; }

        uint DeviceId { get; set; }

        uint SessionId { get; set; }

        ObneTec.ISystemControl SystemControl { get; }

        /// <summary>
        /// The Dictionary indexer throws KeyNotFoundException for a channel that is not present;
        /// TryGetValue avoids that.
        /// </summary>
        Dictionary<ObneTec.MTEnum.ChannelEnum, ChannelData> RawChannelDataCollection { get; set; }

        VallaLio.Impl.HardwareAbstraction.IHardwareAbstraction HamClass { get; }

        VallaLio.Impl.StateMachine.SystemScheduler SysScheduler { get; }

        void ReleaseMutex();

    }
}
