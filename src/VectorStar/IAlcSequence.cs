/*
 * Declares a read-write record of one ALC sequence step: its ALCSequenceType, its LowHighCalBand
 * and the port it uses.
 */
using VallaLio.Impl.ActionClass;
using Rendalor.Calibration;
using Rendalor;
using ObneTec.MTEnum;
using ObneTec.PostProcessing.Calibration;
using ObneTec;
namespace VallaLio.Impl.VectorStar
{
    interface IAlcSequence
    {
        ALCSequenceType Step { get; set; }
        LowHighCalBand BandType { get; set; }
        PortNumberEnum PortUse { get; set; }
    }
}
