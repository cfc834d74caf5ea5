/*
 * Declares the hardware calibration controller and the calibration it runs, which point at each
 * other through ActiveHardwareCal and HardwareController. It also declares internal-source
 * notifications. The controller starts a cal from a start function, the cal object and its type,
 * and has three abort calls, in-progress flags and the current loaded cal. Each calibration
 * reports status, percentage and data processing through four events.
 */
using System;

namespace VallaLio.Impl
{
    internal interface IIHardwareCalController
    {
        IIHardwareCal ActiveHardwareCal { get; set; }

        void Perform(AC_ManagedDspTypes.DspConst.START_FUNCTION function,
            IIHardwareCal activeHWCal, ObneTec.MTEnum.HardwareCalEnum type);

        void AbortCal();
        void AbortCurrentCal();
        void AbortCurrentHardwareCal();

        bool CalInProgress { get; set; }
        bool ChangeInProgress { get; set; }

        bool InMultipleCals { get; set; }

        IICurrentLoadedCal CurrentLoadCal { get; set; }

        void LoadCalFile(IIHardwareCal activeHWCal);

        VallaLio.Impl.SystemControl SysCtrl { get; }
    }

    internal interface IIHardwareCal
    {
        void SetAbortCalStatus(ObneTec.OneParamEventArg<ObneTec.MTEnum.CalStatus> arg);
        void SetCalCompletStatus(ObneTec.OneParamEventArg<ObneTec.MTEnum.CalStatus> arg);

        void SendCalStatus(ObneTec.OneParamEventArg<ObneTec.MTEnum.CalStatus> arg);
        void SendPercentageStatus(ObneTec.OneParamEventArg<float> arg);
        void SendProccessCalStatus(EventArgs arg);


        float PercentageComplete { get; set; }
        void GenerateDSPTimeStamp();
        IIHardwareCalController HardwareController { get; }


        /// <summary>
        /// Each event's argument type matches a Send or Set method above: CalStatus for abort and
        /// status, float for percentage, and plain EventArgs for data processing.
        /// </summary>
        event EventHandler<ObneTec.OneParamEventArg<ObneTec.MTEnum.CalStatus>> CalAbortCompleteEvent;
        event EventHandler<ObneTec.OneParamEventArg<ObneTec.MTEnum.CalStatus>> CalStatusEvent;
        event EventHandler<ObneTec.OneParamEventArg<float>> PercentageCompleteChangeEvent;
        event EventHandler<EventArgs> ProcessCalDataEvent;

        void AbortCal();
        /// <summary>
        /// A calibration loads either from a byte array or from a file name; both overloads and
        /// SaveCal return a bool.
        /// </summary>
        bool LoadCal(byte[] msg);
        bool LoadCal(string fileName);
        void Perform();
        bool SaveCal(string fileName);
        VallaLio.Impl.ActionClass.IIActionClass ActionClass { get; }
        void InformPowerMeterErrors(ObneTec.MTEnum.PowerMeterError error,
            ObneTec.MTEnum.DisplayInfoType displayType);
        void HandleCalEnded();
        /// <summary>
        /// An AutoResetEvent releases one waiting thread per Set and then resets, so two waiters
        /// need two signals.
        /// </summary>
        System.Threading.AutoResetEvent LoadedCalCompleteEvent { get; set; }
    }

    internal interface IIInternalSrcCollection
    {
        void SendSrcAddressChangedEvent(ObneTec.MTEnum.IntSrcEnum srcNum, int val);
        void SendSrcIsActiveChangedEvent(ObneTec.MTEnum.IntSrcEnum srcNum, bool val);
    }
}
