/*
 * Holds one static instance whose GetFactory hands out the shared ObjectFactory.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using ObneTec;

namespace VallaLio
{
    [Serializable]
    public class RootFactory
    {
        public static readonly RootFactory Instance = new RootFactory();

        /// <summary>
        /// The version argument is never read, so any string, null included, returns the same
        /// factory.
        /// </summary>
        public IObjectFactory GetFactory(string version)
        {
            return (VallaLio.Impl.ObjectFactory.Instance);
        }
    }
}
