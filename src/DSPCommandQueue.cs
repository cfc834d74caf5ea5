/*
 * Gives each channel from Chan1 through Chan2 its own FIFO queue of IIActionClass commands,
 * created once in the constructor and reached through the channel indexer.
 */
using System;
using System.Collections.Generic;
using ObneTec;
using VallaLio.Impl.ActionClass;
using ObneTec.MTEnum;

namespace VallaLio.Impl
{
    [Serializable]
    internal class DSPCommandQueue : ICommandQueue
    {
        /// <summary>
        /// This is an initial capacity only; each Queue grows beyond 501 items when needed.
        /// </summary>
        private const int initialQueueSize = 501;

        internal DSPCommandQueue()
        {
            commandQueueCollection = new Dictionary<ChannelEnum, Queue<VallaLio.Impl.ActionClass.IIActionClass>>(1);
            for (ChannelEnum channelIndex = ChannelEnum.Chan1; channelIndex <= ChannelEnum.Chan2; channelIndex++)
            {
                Queue<IIActionClass> queue = new Queue<IIActionClass>(initialQueueSize);
                commandQueueCollection.Add(channelIndex, queue);
            }
        }

        private Dictionary<ChannelEnum, Queue<VallaLio.Impl.ActionClass.IIActionClass>> commandQueueCollection;

        #region ICommandQueue Members

        public Queue<VallaLio.Impl.ActionClass.IIActionClass> this[ChannelEnum key]
        {
            // Hands out the live queue, so callers enqueue and dequeue on it directly; a channel
            // key not added in the constructor throws KeyNotFoundException.
            get { return commandQueueCollection[key]; }
        }

        #endregion
    }
}
