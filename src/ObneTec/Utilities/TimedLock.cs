using System;
using System.Threading;

namespace ObneTec.Utilities
{
    /// <summary>
    /// Monitor lock that gives up after a timeout; released when disposed.
    /// </summary>
    public struct TimedLock : IDisposable
    {
        private readonly object target;

        private TimedLock(object target)
        {
            this.target = target;
        }

        /// <summary>
        /// Enters the monitor of obj, waiting at most timeout; throws LockTimeoutException otherwise.
        /// </summary>
        public static TimedLock Lock(object obj, TimeSpan timeout)
        {
            if (!Monitor.TryEnter(obj, timeout))
            {
                throw new LockTimeoutException();
            }
            return new TimedLock(obj);
        }

        /// <summary>
        /// Leaves the monitor entered by Lock.
        /// </summary>
        public void Dispose()
        {
            if (target != null)
            {
                Monitor.Exit(target);
            }
        }
    }

    /// <summary>
    /// Thrown when TimedLock cannot get its lock in time.
    /// </summary>
    [Serializable]
    public class LockTimeoutException : ApplicationException
    {
        /// <summary>
        /// Creates the exception with the default message.
        /// </summary>
        public LockTimeoutException()
            : base("Timeout waiting for lock")
        {
        }
    }
}
