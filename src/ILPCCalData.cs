/*
 * Declares a public calibration record: target, start and stop power, source attenuation, channel,
 * port, version, point counts, a power offset, an offset table, frequencies, a checksum and a time
 * stamp.
 */
using System;
using System.Collections.Generic;
using ObneTec;

namespace VallaLio.Impl
{
    public interface ILPCCalData
    {
        float TargetStartPwr { get; set; }
        float TargetStopPwr { get; set; }
        float StartPower { get; set; }
        float StopPower { get; set; }
        float SourceAtten { get; set; }

        /// <summary>
        /// These are unsigned, so they cannot hold negative numbers; zero is still possible.
        /// </summary>
        UInt32 ChannelNum { get; set; }
        UInt32 PortNum { get; set; }
        UInt32 Lpc_ver { get; set; }

        UInt32 PowerPoints { get; set; }
        UInt32 NumFreqPts { get; set; }

        float PowerOffset { get; set; }

        List<float> Pwr_offset_tbl { get; set; }
        List<double> DataFreq { get; set; }

        int CheckSum { get; set; }

        ITimeStamp TimeStamp { get; set; }

    }
}
