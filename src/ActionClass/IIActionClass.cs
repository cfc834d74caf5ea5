/*
 * Declares the action object that several other interfaces hand out through an ActionClass
 * property or an IIActionClass dictionary. It carries three events, execute and enqueue calls,
 * pending-input and pending-command flags, minimum and maximum frequency, start, stop, hold and
 * unhold function settings, channel and application identity, point counts and a queue of
 * post-processing steps. The same object also gives access to system control, configuration,
 * diagnostics and the channel's access point.
 */
using System;
using System.Collections.Generic;

namespace VallaLio.Impl.ActionClass
{
    internal interface IIActionClass
    {
        event EventHandler OnSettingChanges;
        event EventHandler OnBeginCalState;
        event EventHandler OnEndCalState;

        void Execute();
        void Enqueue();

        void SettingChanges();
        void SetBeginCalState();
        void SetEndCalState();

        bool InputPendingFlag { get; set; }

        /// <summary>
        /// The overloads take zero, two or four doubles; only the four-argument forms carry the
        /// separate setMin and setMax values.
        /// </summary>
        void AdjustFreqs();
        void AdjustFreqs(double min, double max);
        void AdjustFreqs(double min, double max, double setMin, double setMax);

        void AdjustMinMaxFreqs(double min, double max);
        void AdjustMinMaxFreqs(double min, double max, double setMin, double setMax);

        bool CommandPendingFlag { get; set; }

        VallaLio.Impl.ActionClass.ActionBitField ActionFlag { get; }

        ObneTec.MTEnum.ChannelEnum ChannelNumber { get; }

        ObneTec.MTEnum.ApplicationEnum AppName { get; }

        VallaLio.Impl.IIApplicationAccessPoint ChannelComponents { get; }

        ObneTec.ISystemControl ISysCtrl { get; }
        ObneTec.ISystemConfiguration ISysConfig { get; }
        ObneTec.IDiagnostics Diagnostics { get; }

        HwCalStartFunction StartFunction { get; set; }

        AC_ManagedDspTypes.DspConst.STOP_FUNCTION StopFunction { get; set; }

        AC_ManagedDspTypes.DspConst.HOLD_FUNCTION HoldFunction { get; set; }

        AC_ManagedDspTypes.DspConst.UNHOLD_FUNCTION UnHoldFunction { get; set; }

        double MinFreq { get; set; }

        double MaxFreq { get; set; }

        /// <summary>
        /// A Queue hands items out first-in first-out, so items leave in the order they were
        /// enqueued; the setter lets the whole queue be swapped.
        /// </summary>
        System.Collections.Generic.Queue<VallaLio.Impl.PostProcessing.IIPostProcessingControl> ProcessingQueue { get; set; }

        int Datapoints { get; }

        int DisplayDatapoints { get; }

        void ResetChannelInSyncWithDSP();

        VallaLio.Impl.ActionClass.ActionBitField LocalAction { get; }

        IIActionBusyObject BusyObject { get; }

        void AdjustMaxPoints(int maxPointsAllowed);

        bool WaitForRegeneratePC { get; set; }

        bool RegenerateWholeSweep { get; set; }

        void ClearDataBuffers();
    }
}
