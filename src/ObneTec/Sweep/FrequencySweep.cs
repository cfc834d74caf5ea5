// Interfaces of ObneTec.Sweep: frequency sweep.
using ObneTec.MTEnum;
using ObneTec.PostProcessing;
using ObneTec.PostProcessing.Calibration;
using System;
using System.Collections.Generic;

namespace ObneTec.Sweep
{
    /// <summary>Public contract of the cw mode.</summary>
    public interface ICwMode
    {
        /// <summary>Raised when cw mode changes.</summary>
        event EventHandler<ThreeParamEventArgs<bool>> CwModeEvent;

        /// <summary>Gets or sets the num points.</summary>
        int NumPoints { get; set; }

        /// <summary>Gets or sets the is cw on.</summary>
        bool IsCwOn { get; set; }

        /// <summary>Gets or sets the cw frequency.</summary>
        double CwFrequency { get; set; }
    }

    /// <summary>Public contract of the frequency sweep.</summary>
    public interface IFrequencySweep
    {
        /// <summary>Gets whether the sweep is a harmonic sweep.</summary>
        bool IsHarmonicSweep { get; }

        /// <summary>Gets the start freq decr.</summary>
        double StartFreqDecr { get; }

        /// <summary>Gets the stop freq incr.</summary>
        double StopFreqIncr { get; }

        /// <summary>Gets the stop freq decr.</summary>
        double StopFreqDecr { get; }

        /// <summary>Gets the center freq incr.</summary>
        double CenterFreqIncr { get; }

        /// <summary>Gets the center freq decr.</summary>
        double CenterFreqDecr { get; }

        /// <summary>Gets the span freq incr.</summary>
        double SpanFreqIncr { get; }

        /// <summary>Gets the span freq decr.</summary>
        double SpanFreqDecr { get; }

        /// <summary>Gets the CW freq incr.</summary>
        double CWFreqIncr { get; }

        /// <summary>Gets the CW freq decr.</summary>
        double CWFreqDecr { get; }

        /// <summary>Gets the num points incr.</summary>
        int NumPointsIncr { get; }

        /// <summary>Gets the num points decr.</summary>
        int NumPointsDecr { get; }

        /// <summary>Gets or sets the start freq.</summary>
        double StartFreq { get; set; }

        /// <summary>Gets or sets the stop freq.</summary>
        double StopFreq { get; set; }

        /// <summary>Gets or sets the center freq.</summary>
        double CenterFreq { get; set; }

        /// <summary>Gets or sets the span freq.</summary>
        double SpanFreq { get; set; }

        /// <summary>Gets or sets the num points.</summary>
        int NumPoints { get; set; }

        /// <summary>Configure center span freq.</summary>
        void ConfigureCenterSpanFreq(double Center, double Span);

        /// <summary>Configure start stop freq.</summary>
        void ConfigureStartStopFreq(double Start, double Stop);

        /// <summary>Gets the start freq incr.</summary>
        double StartFreqIncr { get; }

        /// <summary>Gets the freq index.</summary>
        List<int> FreqIndex { get; }

        /// <summary>Gets the freq list.</summary>
        List<double> FreqList { get; }

        /// <summary>Gets the freq list display.</summary>
        List<double> FreqListDisplay { get; }

        /// <summary>Gets the freq list ready.</summary>
        bool FreqListReady { get; }

        /// <summary>Gets the frequency list.</summary>
        double[] FrequencyList { get; }

        /// <summary>Input frequency list.</summary>
        void InputFrequencyList(List<double> freqList);

        /// <summary>Gets or sets the step size.</summary>
        double StepSize { get; set; }

        /// <summary>Create harmonic sweep.</summary>
        void CreateHarmonicSweep();

        /// <summary>Get freq step size.</summary>
        double GetFreqStepSize();
    }

    /// <summary>Public contract of the linear frequency sweep.</summary>
    public interface ILinearFrequencySweep : ISweep
    {
        /// <summary>Gets the cw mode.</summary>
        ICwMode CwMode { get; }

        /// <summary>Gets the frequency.</summary>
        IFrequencySweep Frequency { get; }

        /// <summary>Gets the frequency list.</summary>
        double[] FrequencyList { get; }

        /// <summary>Gets the port power collection.</summary>
        IPortPowerCollection PortPowerCollection { get; }

        /// <summary>Gets the start.</summary>
        double Start { get; }

        /// <summary>Gets the stop.</summary>
        double Stop { get; }
    }

    /// <summary>Public contract of the linear power sweep.</summary>
    public interface ILinearPowerSweep
    {
        /// <summary>Gets the num power points incr.</summary>
        Int32 NumPowerPointsIncr { get; }

        /// <summary>Gets the num power points decr.</summary>
        Int32 NumPowerPointsDecr { get; }

        /// <summary>Gets or sets the frequency used.</summary>
        double FrequencyUsed { get; set; }

        /// <summary>Gets or sets the num points.</summary>
        Int32 NumPoints { get; set; }

        /// <summary>Gets the power sweep port power collection.</summary>
        IPowerSweepPortPowerCollection PowerSweepPortPowerCollection { get; }

        /// <summary>Gets the all port in single power.</summary>
        bool AllPortInSinglePower { get; }

        /// <summary>Gets the freq index list.</summary>
        List<int> FreqIndexList { get; }

        /// <summary>Gets the freq list.</summary>
        List<double> FreqList { get; }
    }

    /// <summary>Public contract of the log frequency sweep.</summary>
    public interface ILogFrequencySweep
    {
    }

    /// <summary>Public contract of the sweep.</summary>
    public interface ISweep
    {
        /// <summary>Gets the sweep start.</summary>
        double Start { get; }

        /// <summary>Gets the sweep stop.</summary>
        double Stop { get; }
    }
}
