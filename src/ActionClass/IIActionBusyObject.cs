/*
 * Pairs an AutoResetEvent, which frees one waiter per signal, with a read-only busy flag.
 */
namespace VallaLio.Impl.ActionClass
{
    internal interface IIActionBusyObject
    {
        System.Threading.AutoResetEvent Busy { get; }

        bool IsBusy { get; }
    }
}
