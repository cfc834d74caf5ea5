/*
 * Records which hardware calibration is loaded, along with its DSP frequency type, port and
 * status; every property is settable.
 */
using ObneTec;
using AC_ManagedDspTypes;
using VallaLio.Helper;

namespace VallaLio.Impl
{
    internal interface IICurrentLoadedCal
    {
        MTEnum.HardwareCalEnum CurrentCalName { get; set; }
        DspConst.FREQ_TYPE FreqType { get; set; }
        DspConst.PORT_NUM_TYPE Port { get; set;}
        MTEnum.CalStatus Status { get; set; }
    }
}
