/*
 * Gives read-only indexed access to one queue of IIActionClass items per channel. Callers then
 * work on the returned queue itself.
 */
using System.Collections;
using System.Collections.Generic;
using ObneTec;
using AC_ManagedDspTypes;
using VallaLio.Impl.Sweep;
using VallaLio.Impl.ActionClass;

namespace VallaLio.Impl
{
    internal interface ICommandQueue
    {
        Queue<IIActionClass> this[MTEnum.ChannelEnum key] { get; }
    }
}
