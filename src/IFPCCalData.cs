/*
 * Holds one set of FPC calibration data for a channel and port: target power, source power and
 * attenuation, a version, a data point count, a power offset table, a frequency list, a checksum
 * and a time stamp.
 */
using System.Collections.Generic;
using ObneTec;
using VallaLio.Impl.PostProcessing.Calibration;


namespace VallaLio.Impl
{
    public interface IFPCCalData
    {
        float TargetPwr { get; set; }
        float SourcePwr { get; set; }
        float SourceAtten { get; set; }
        uint ChannelNum { get; set; }
        uint PortNum { get; set; }
        uint Fpc_ver { get; set; }
        uint DataPoint { get; set; }
        List<float> Pwr_offset_tbl { get; set; }
        List<double> Freq { get; set; }
        int CheckSum { get; set; }
        ITimeStamp TimeStamp { get; set; }
    }
}
