/*
 * Declares a trace conversion type and a separate on/off conversion flag.
 */
namespace VallaLio.Impl
{
    internal interface IIMemoryTraceSetup
    {
        ObneTec.MTEnum.TraceConversionEnum ConversionType { get; set; }

        bool ConversionMode { get; set; }
    }
}
