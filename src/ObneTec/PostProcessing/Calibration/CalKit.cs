// Interfaces of ObneTec.PostProcessing.Calibration: cal kit.
using ObneTec.MTEnum;
using ObneTec.Sweep;
using System;
using System.Collections.Generic;

namespace ObneTec.PostProcessing.Calibration
{
    /// <summary>Public contract of the cal kit.</summary>
    public interface ICalKit
    {
    }

    /// <summary>Public contract of the cal kit access point.</summary>
    public interface ICalKitAccessPoint
    {
    }

    /// <summary>Public contract of the cal kit file reader writer.</summary>
    public interface ICalKitFileReaderWriter
    {
    }
}
