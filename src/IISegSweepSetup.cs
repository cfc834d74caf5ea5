/*
 * Declares a segment sweep's type, segment list, start and stop index and frequency, and total
 * point count, each settable on its own.
 */
using System;
using System.Collections.Generic;

namespace VallaLio.Impl
{
    internal interface IISegSweepSetup
    {
        ObneTec.MTEnum.SegSweepType Type { get; set; }

        List<ObneTec.Sweep.IFrequencySweepSegment> Segments { get; set; }

        int StartIndex { get; set; }

        int StopIndex { get; set; }

        double StartFreq { get; set; }

        double StopFreq { get; set; }

        int TotalNumPoints { get; set; }
    }
}
