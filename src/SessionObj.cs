/*
 * Holds one session's context: its ids, creation time, the system control, hardware abstraction
 * and scheduler objects, a mutex, and a per-channel data map. Both constructors record the local
 * creation time and keep the shared objects. Only the first one also sets the device and session
 * ids, which otherwise stay 0 until assigned. ReleaseMutex ends the session's hold: it releases
 * and closes the mutex, then drops the references to the shared objects.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using VallaLio.Impl.HardwareAbstraction;
using VallaLio.Impl.StateMachine;
using ObneTec;

namespace VallaLio.Impl
{
    internal class SessionObj : ISessionObj
    {
        private DateTime timeCreated;
        private uint deviceId;
        private uint sessionId;
        IHardwareAbstraction hamClass;        //need to make sure HAM is completely quiet after session to make sure it is not interfering with new session on shut down
        SystemScheduler sysSchedular;
        Mutex m;
        /// <summary>
        /// The constructors never set this; it stays null until assigned through
        /// RawChannelDataCollection, and ReleaseMutex sets it back to null.
        /// </summary>
        private Dictionary<MTEnum.ChannelEnum, ChannelData> rawChannelDataCollection;

        private ISystemControl systemControl;

        public SessionObj(uint deviceId, uint sessionId, ISystemControl sysCtrl, IHardwareAbstraction hmClass, SystemScheduler schedular, Mutex m)
        {
            this.timeCreated = DateTime.Now;

            this.deviceId = deviceId;
            this.sessionId = sessionId;
            this.systemControl = sysCtrl;
            this.hamClass = hmClass;
            this.sysSchedular = schedular;
            this.m = m;

        }

        public SessionObj(ISystemControl sysCtrl, IHardwareAbstraction hmClass, SystemScheduler schedular, Mutex m)
        {
            this.timeCreated = DateTime.Now;

            this.systemControl = sysCtrl;
            this.hamClass = hmClass;
            this.sysSchedular = schedular;
            this.m = m;
        }

        public DateTime CreationTime
        {
            get { return this.timeCreated; }
            internal set { this.timeCreated = value; }
        }

        public uint DeviceId
        {
            get { return this.deviceId; }
            set { this.deviceId = value; }
        }

        public uint SessionId
        {
            get { return this.sessionId; }
            set { this.sessionId = value; }
        }

        public ISystemControl SystemControl
        {
            get { return this.systemControl; }
        }

        public Dictionary<MTEnum.ChannelEnum, ChannelData> RawChannelDataCollection
        {
            get { return this.rawChannelDataCollection; }
            set { this.rawChannelDataCollection = value; }
        }

        public IHardwareAbstraction HamClass
        {
            get { return this.hamClass; }
        }

        public SystemScheduler SysScheduler
        {
            get { return this.sysSchedular; }
        }

        public void ReleaseMutex()
        {
            try
            {
                // Because m is reset to null below, a second call skips the mutex and only clears
                // the references again.
                if (this.m != null)
                {
                    // Mutex.ReleaseMutex throws if the calling thread does not own the mutex;
                    // control then jumps to the catch, skipping Close and every clearing line
                    // below, so the references stay set.
                    this.m.ReleaseMutex();
                    this.m.Close();
                    this.m = null;
                }
                this.systemControl = null;
                this.hamClass = null;
                this.sysSchedular = null;
                this.rawChannelDataCollection = null;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception in ReleasingMutex.", ex);
            }
        }
    }
}
