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
    }

    /// <summary>Public contract of the frequency sweep segment.</summary>
    public interface IFrequencySweepSegment
    {
    }

    /// <summary>Public contract of the index based segmented sweep.</summary>
    public interface IIndexBasedSegmentedSweep
    {
    }

    /// <summary>Public contract of the linear segmented sweep.</summary>
    public interface ILinearSegmentedSweep
    {
    }

    /// <summary>Public contract of the seg port power.</summary>
    public interface ISegPortPower
    {
    }

    /// <summary>Public contract of the seg port power collection.</summary>
    public interface ISegPortPowerCollection
    {
    }

    /// <summary>Public contract of the segmented sweep.</summary>
    public interface ISegmentedSweep
    {
    }
}
