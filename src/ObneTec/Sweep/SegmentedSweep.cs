// Interfaces of ObneTec.Sweep: segmented sweep.
using ObneTec.MTEnum;
using ObneTec.PostProcessing;
using ObneTec.PostProcessing.Calibration;
using System;
using System.Collections.Generic;

namespace ObneTec.Sweep
{
    /// <summary>Public contract of the freq based segmented sweep.</summary>
    public interface IFreqBasedSegmentedSweep
    {
        /// <summary>Clear all segments.</summary>
        void ClearAllSegments();

        /// <summary>Gets the display start freq.</summary>
        double DisplayStartFreq { get; }

        /// <summary>Gets the display stop freq.</summary>
        double DisplayStopFreq { get; }

        /// <summary>Gets or sets the is frequency based display mode.</summary>
        bool IsFrequencyBasedDisplayMode { get; set; }

        /// <summary>Gets whether the sweep is a harmonic sweep.</summary>
        bool IsHarmonicSweep { get; }

        /// <summary>Gets the num segments.</summary>
        int NumSegments { get; }

        /// <summary>Gets the segments.</summary>
        List<IFrequencySweepSegment> Segments { get; }

        /// <summary>Gets or sets the start freq.</summary>
        double StartFreq { get; set; }

        /// <summary>Gets or sets the stop freq.</summary>
        double StopFreq { get; set; }

        /// <summary>Gets the total display points.</summary>
        int TotalDisplayPoints { get; }

        /// <summary>Gets or sets the total num points.</summary>
        int TotalNumPoints { get; set; }

        /// <summary>Gets or sets the item at the given key.</summary>
        IFrequencySweepSegment this[object key] { get; set; }

        /// <summary>Turn on all define segments.</summary>
        void TurnOnAllDefineSegments();

        /// <summary>Set range to max.</summary>
        void SetRangeToMax();

        /// <summary>Add segment.</summary>
        IFrequencySweepSegment AddSegment();

        /// <summary>Save segment table.</summary>
        bool SaveSegmentTable(string pathName);

        /// <summary>Recall segment table.</summary>
        bool RecallSegmentTable(string pathName);
    }

    /// <summary>Public contract of the frequency sweep segment.</summary>
    public interface IFrequencySweepSegment
    {
        /// <summary>Gets or sets the averaging factor.</summary>
        int AveragingFactor { get; set; }

        /// <summary>Gets or sets the cw freq.</summary>
        double CwFreq { get; set; }

        /// <summary>Gets or sets the cw mode.</summary>
        bool CwMode { get; set; }

        /// <summary>Gets the cw num points.</summary>
        int CwNumPoints { get; }

        /// <summary>Gets the freq num points.</summary>
        int FreqNumPoints { get; }

        /// <summary>Gets the is discrete.</summary>
        bool IsDiscrete { get; }

        /// <summary>Gets or sets the is on.</summary>
        bool IsOn { get; set; }

        /// <summary>Gets or sets the num points.</summary>
        int NumPoints { get; set; }

        /// <summary>Gets the power collections.</summary>
        ISegPortPowerCollection PowerCollections { get; }

        /// <summary>Gets or sets the segment IFBW.</summary>
        double SegmentIFBW { get; set; }

        /// <summary>Gets the segment num.</summary>
        UInt32 SegmentNum { get; }

        /// <summary>Gets or sets the start freq.</summary>
        double StartFreq { get; set; }

        /// <summary>Gets or sets the step size.</summary>
        double StepSize { get; set; }

        /// <summary>Gets or sets the stop freq.</summary>
        double StopFreq { get; set; }

        /// <summary>Gets or sets the variable span type.</summary>
        VariableSpanTypeEnum VariableSpanType { get; set; }
    }

    /// <summary>Public contract of the index based segmented sweep.</summary>
    public interface IIndexBasedSegmentedSweep
    {
        /// <summary>Clear all segments.</summary>
        void ClearAllSegments();

        /// <summary>Gets the display start index.</summary>
        int DisplayStartIndex { get; }

        /// <summary>Gets the display stop index.</summary>
        int DisplayStopIndex { get; }

        /// <summary>Gets the segments.</summary>
        List<IFrequencySweepSegment> Segments { get; }

        /// <summary>Gets or sets the start index.</summary>
        int StartIndex { get; set; }

        /// <summary>Gets the start index of first active seg.</summary>
        int StartIndexOfFirstActiveSeg { get; }

        /// <summary>Gets or sets the stop index.</summary>
        int StopIndex { get; set; }

        /// <summary>Gets the stop index of last active seg.</summary>
        int StopIndexOfLastActiveSeg { get; }

        /// <summary>Gets the total display points.</summary>
        int TotalDisplayPoints { get; }

        /// <summary>Gets or sets the total num points.</summary>
        int TotalNumPoints { get; set; }

        /// <summary>Gets or sets the item at the given key.</summary>
        IFrequencySweepSegment this[object key] { get; set; }

        /// <summary>Turn on all define segments.</summary>
        void TurnOnAllDefineSegments();

        /// <summary>Set range to max.</summary>
        void SetRangeToMax();

        /// <summary>Add segment.</summary>
        IFrequencySweepSegment AddSegment();

        /// <summary>Save segment table.</summary>
        bool SaveSegmentTable(string pathName);

        /// <summary>Recall segment table.</summary>
        bool RecallSegmentTable(string pathName);
    }

    /// <summary>Public contract of the linear segmented sweep.</summary>
    public interface ILinearSegmentedSweep : ISweep
    {
        /// <summary>Gets or sets whether the segment IFBW column is shown.</summary>
        bool DisplayIFBWSelection { get; set; }

        /// <summary>Gets or sets whether the segment power column is shown.</summary>
        bool DisplayPowerSelection { get; set; }

        /// <summary>Gets or sets whether the segment averaging column is shown.</summary>
        bool DisplayAveragingSelection { get; set; }

        /// <summary>Gets the freq based.</summary>
        IFreqBasedSegmentedSweep FreqBased { get; }

        /// <summary>Gets the index based.</summary>
        IIndexBasedSegmentedSweep IndexBased { get; }

        /// <summary>Gets the total display points.</summary>
        int TotalDisplayPoints { get; }
    }

    /// <summary>Public contract of the seg port power.</summary>
    public interface ISegPortPower
    {
        /// <summary>Gets or sets the src power.</summary>
        float SrcPower { get; set; }

        /// <summary>Gets the effective power.</summary>
        float EffectivePower { get; }
    }

    /// <summary>Public contract of the seg port power collection.</summary>
    public interface ISegPortPowerCollection
    {
        /// <summary>Gets the item at the given key.</summary>
        ObneTec.Sweep.ISegPortPower this[PortNumberEnum key] { get; }

        /// <summary>Gets an enumerator over the port powers.</summary>
        IEnumerator<ISegPortPower> GetEnumerator();
    }

    /// <summary>Public contract of the segmented sweep.</summary>
    public interface ISegmentedSweep
    {
        /// <summary>Gets or sets the segment at the given index.</summary>
        IFrequencySweepSegment this[object key] { get; set; }

        /// <summary>Gets the num segments.</summary>
        int NumSegments { get; }

        /// <summary>Gets the segments.</summary>
        List<IFrequencySweepSegment> Segments { get; }

        /// <summary>Set range to max.</summary>
        void SetRangeToMax();

        /// <summary>Gets the total display points.</summary>
        int TotalDisplayPoints { get; }

        /// <summary>Gets or sets the total num points.</summary>
        int TotalNumPoints { get; set; }

        /// <summary>Turn on all define segments.</summary>
        void TurnOnAllDefineSegments();
    }
}
