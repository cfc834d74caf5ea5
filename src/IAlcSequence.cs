/*
 * Describes one ALC sequence step: its step type, calibration band, port, power meter channel, and
 * the power meter's address.
 */
using ObneTec;

namespace VallaLio.Impl
{
    internal interface IAlcSequence
    {
        MTEnum.ALCSequenceType Step { get; set; }
        MTEnum.LowHighCalBand BandType { get; set; }
        MTEnum.PortNumberEnum PortUse { get; set; }
        MTEnum.PowerMeterChannel Channel { get; set; }
        int PowerMeterAddress { get; set; }
    }
}
