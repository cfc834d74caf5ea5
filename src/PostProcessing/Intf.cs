using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VallaLio.Impl.PostProcessing.Calibration;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.PostProcessing;
using ObneTec.PostProcessing.Calibration;

namespace VallaLio.Impl.PostProcessing
{
    /// <summary>
    /// Marker display state for one trace; IsAnyMarkerOn is stored separately from the per-marker
    /// IsOn flags, so whoever changes a marker keeps both in step.
    /// </summary>
    interface IIMakerColDisplaySetup
    {
        bool IsAnyMarkerOn { get; set; }
        List<IIMakerDisplaySetup> Markers { get; set; }
    }
    /// <summary>
    /// Display state of a single marker, identified by MarkerNum and placed at MarkerPosition.
    /// </summary>
    interface IIMakerDisplaySetup
    {
        MarkerEnum MarkerNum { get; set; }
        double MarkerPosition { get; set; }
        bool IsOn { get; set; }
        bool IsActive { get; set; }
    }

    /// <summary>
    /// One block in the trace post-processing chain; blocks are linked through NextProcessingBlock
    /// and track which frequency indices they have handled.
    /// </summary>
    interface IIPostProcessingControl
    {
        IIApplicationAccessPoint ChannelComponents { get; set; }
        IPostProcessingParam ProcessingParams { get; set; }
        void Execute();
        /// <summary>
        /// Execute function for processing a range of trace data
        /// </summary>
        /// <param name="startIndex">Starting index of frequency to process</param>
        /// <param name="stopIndex">Stoping index of frequency to process</param>
        void Execute(int startIndex, int stopIndex);
        /// <summary>
        /// When executeNextBlock is false the processed range is not handed on to
        /// NextProcessingBlock, which lets a caller run one block in isolation.
        /// </summary>
        void Execute(int startIndex, int stopIndex, bool executeNextBlock);

        void PerformProcessing();
        /// <summary>
        /// LastProcessedIndex, StartProcessIndex and StopProcessIndex are indices into the
        /// frequency points of the trace, the same range passed to Execute(startIndex, stopIndex).
        /// </summary>
        int LastProcessedIndex { get; set; }
        int StartProcessIndex { get; set; }
        int StopProcessIndex { get; set; }
        Impl.ActionClass.IIActionClass ActionClass { get; }
        
        /// <summary>
        /// NextOutProcessingBlock refers to the parent of this output processing block.
        /// This is not to be confused with the selected output trace region for the parent.
        /// </summary>
        IIPostProcessingControl NextProcessingBlock { get; set; }
        bool IsAddToProcessingQueue  { get; set; }
        ChannelEnum ChanNum { get; }
        /// <summary>
        /// regenerateWholeSweep asks for the full sweep to be processed again rather than only the
        /// newly arrived range.
        /// </summary>
        void AddToProcessQueue(bool regenerateWholeSweep );
        ApplicationEnum AppName { get; }
        bool IsATraceProcessing {get;}
    }

    /// <summary>
    /// Works out which calibration actions are still needed and keeps them in CalActionNeeded.
    /// </summary>
    interface IIRFCalibratorCalAction
    {
        CalActionBitField CalActionNeeded { get; set; }
        void CheckNeededAction();
    }

    /// <summary>
    /// Time-domain settings for one trace: transform mode, gate and range setup, and the impedance
    /// used for display units.
    /// </summary>
    interface IITimeDomain
    {
        TraceEnum TraceId { get; }
        TDDisplayUnitEnum DisplayUnitType { get; }
        TDModeEnum DomainType { get; set;
        }
        bool IsApply { get; set; }
        void InitTDFunction();
        void CalculateImpulseWidth();
        void GateFunctionChanged(TDGateFunctionEnum function );
        Impl.ActionClass.IIActionClass ActionClass { get; }
        ITimeDomainGate GateSetup { get; }
        ITimeDomainRange RangeSetup { get; }
        float TraceImpedance { get; }
        /// <summary>
        /// Checks the alias-free range while the notch setting is taken into account; call it after
        /// range or gate changes.
        /// </summary>
        void CheckAliasFreeRangeWithNotch();
    }

    /// <summary>
    /// Display state for all traces of a channel, kept so it can be saved before calibration and
    /// restored afterwards.
    /// </summary>
    interface IITraceColDisplaySetup
    {
        /// <summary>
        /// NumberOfTrace is a separate count, so it has to be kept in line with the size of Traces.
        /// </summary>
        int NumberOfTrace { get; set; }
        bool IsolationMeasured { get; set; }
        ChannelSubChannelLayoutEnum TraceLayout { get; set; }
        List<IITraceDisplaySetup> Traces { get; set; }
    }

    interface IITraceDisplaySetup
    {
        TraceEnum TraceNum { get; }
        IResponseSetting Response { get; set; }
        bool IsActive { get; set; }
        bool IsDisplay { get; set; }
        GraphTypeEnum GraphType { get; set; }
        IIMakerColDisplaySetup DisplayMarkers { get; set; }
    }
    #region PostProcessingController Interface Classes
    /// <summary>
    /// Holds the ordered list of processing blocks for a channel and runs them in list order.
    /// </summary>
    interface IPostProcessingController
    {
        List<IIPostProcessingControl> ProcessingList { get; set; }
        void Execute();
        /// <summary>
        /// Execute the processing blocks from start to stop.
        /// -1 for start will reset the processing index to 0
        /// -1 for stop will process to the end index.
        /// </summary>
        /// <param name="start">Staring index for protessing block.</param>
        /// <param name="stop">Stopping index for processing block.</param>
        void Execute(int start, int stop);
    }
    #endregion
}
