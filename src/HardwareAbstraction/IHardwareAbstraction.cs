/*
 * Declares the hardware layer's contract. It has read-only mode flags and a device index, and
 * calls that start and stop sweeps, parse and clear per-channel data and feed raw arrays in. Setup
 * calls attach system control and a state controller. It also exposes a command queue, a semaphore
 * and a wait handle, and events that carry typed DSP display information.
 */
using System;
using AC_Ham;

namespace VallaLio.Impl.HardwareAbstraction
{
    /// <summary>
    /// Takes no arguments and returns nothing, so any data the callback handed to
    /// ParseSingleChannelData needs must come from the delegate's target or captured variables.
    /// </summary>
    internal delegate void PostProcessingDelegate();

    internal interface IHardwareAbstraction
    {
        AC_IntCommonInterfaces.IDspChannelCollection DspChannelCollection { get; }

        CHamClassFactory HamFactory { get; }

        IDspSystemChannel DspSystemChannel { get; }

        bool bypassPhaseLckCheck { get; }

        bool useFakeMeasData { get; }

        bool isSimulationMode { get; }

        uint DeviceIdx { get; }

        DspChannelEventController ChannelEventController { get; }

        /// <summary>
        /// Channel arguments come in three forms here: the channel enum, a Channel object and a
        /// plain int, so callers must pass the type each member asks for.
        /// </summary>
        bool IsGotNewChannelData(ObneTec.MTEnum.ChannelEnum channel);
        bool ParseSingleChannelData(Channel channel, PostProcessingDelegate postProcessingCallBack);       
        bool EndParseSingleChannelData(int channel);
        void StartSweep(int channel);

        void StopSweep(int channel);
        void ClearChannelQueue(ObneTec.MTEnum.ChannelEnum channel);
        /// <summary>
        /// The point count is passed apart from the three arrays, so the signature does not tie it
        /// to their lengths.
        /// </summary>
        void InputForwardData(float[] A1, float[] B1, float[] B2, int numPoints);
        void InputReverseData(float[] A2, float[] B1, float[] B2, int numPoints);
        void InitDspBoard();
        void SetSysControl(ObneTec.ISystemControl sysCtrl);
        void SetStateController(VallaLio.Impl.StateMachine.IStateController stateCtrl);
        void ClearRawDataQueueAndDetachEventListeners();
        ObneTec.ISystemControl GetSysControl();
        VallaLio.Impl.StateMachine.StateController GetStateController();

        ICommandQueue GetDspCommandQueue();
        System.Threading.Semaphore TraceEventWithSemaphore { get; }
        /// <summary>
        /// Typed as WaitHandle, this gives callers only wait operations, unlike the Semaphore
        /// above, which can also be released.
        /// </summary>
        System.Threading.WaitHandle AckReadyEvent { get; }   

        event EventHandler<DspDisplayInfoArgs<float>> DspInfoAsFloat;
        event EventHandler<DspDisplayInfoArgs<int>> DspInfoAsInteger;
        event EventHandler<DspDisplayInfoArgs<double>> DspInfoAsDouble;
        event EventHandler<DspDisplayInfoArgs<object>> DspInfoAsObject;

        event EventHandler<DspDisplayInfoArgs<AC_ManagedDspTypes.DspConst.ALC_VERIFY_FAIL_INFO>> DspAlcVerifyFailInfo;
        event EventHandler<DspDisplayInfoArgs<AC_ManagedDspTypes.DspConst.LOCK_ERROR_INFO>> DspLockErrorInfo;
        event EventHandler<DspDisplayInfoArgs<AC_ManagedDspTypes.DspConst.SELFTEST_INFO>> DspSelfTestInfo;
        event EventHandler<DspDisplayInfoArgs<object>> DspFinalSelfTestInfo;

        // hardware Event - external source info update
        event EventHandler<DspDisplayInfoArgs<DspExtSrcDisplayInfo>> DspExtSrcInfo;
        // hardware Event - sweep time
        event EventHandler<DspDisplayInfoArgs<DspSweepTimeInfo>> DspSweepTimeInfo;

        event EventHandler DspWaitForPC;
    }
}
