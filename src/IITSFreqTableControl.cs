/*
 * Adds an update call and narrows SysCtrl to the concrete SystemControl class.
 */
using ObneTec;

namespace VallaLio.Impl
{
    internal interface IITSFreqTableControl
        : ITSFreqTableControl
    {
        void InformToUpdate();

        new VallaLio.Impl.SystemControl SysCtrl { get; }
    }
}
