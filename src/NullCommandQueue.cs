/*
 * Implements ICommandQueue with an indexer that returns null for every channel, so a caller using
 * it gets no queue to enqueue into.
 */
using System;
using System.Collections.Generic;
using VallaLio.Impl.ActionClass;
using ObneTec.MTEnum;

namespace VallaLio.Impl
{
    [Serializable]
    internal class NullCommandQueue : ICommandQueue
    {
        #region ICommandQueue Members

        public Queue<IIActionClass> this[ChannelEnum key]
        {
            get { return null; }
        }

        #endregion
    }
}
