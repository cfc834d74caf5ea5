using System.Collections;
using System.Collections.Generic;

using ObneTec;
using ObneTec.MTEnum;

namespace VallaLio.Impl
{
    class AlcCalPortCollection : IAlcCalPortCollection
    {
        private List<IAlcPort> alcPorts;

        /// <summary>
        /// Gets or sets alc ports
        /// </summary>
        public List<IAlcPort> AlcPorts
        {
            get { return alcPorts; }
            set { alcPorts = value; }
        }

        /// <summary>
        /// default constructor
        /// </summary>
        public AlcCalPortCollection(PortNumberEnum maxPorts)
        {
            // The capacity is only a starting size. The loop adds one port for each enum value
            // from Port1 through maxPorts inclusive.
            AlcPorts = new List<IAlcPort>((int)maxPorts);

            /* PortNumberEnum has one more member over Pi_MaxPorts */
            for (PortNumberEnum portNum = PortNumberEnum.Port1;
                portNum <= maxPorts;
                portNum++)
            {
                AlcPort alcPort = new AlcPort(portNum);
                AlcPorts.Add((IAlcPort)alcPort);
            }
        }

        /// <summary>
        /// Count property
        /// </summary>
        public int Count
        {
            get { return AlcPorts.Count; }
        }

        /// <summary>
        /// gets enumerator
        /// </summary>
        public IEnumerator<IAlcPort> GetEnumerator()
        {
            return ((IEnumerable<IAlcPort>)AlcPorts).GetEnumerator();
        }

        /// <summary>
        /// gets enumerator
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Gets indexer for PortNumberEnum
        /// </summary>
        public IAlcPort this[PortNumberEnum key]
        {
            get
            {
                // The key's underlying value is used directly as the list position, while position
                // i holds Port1 + i. Lookup therefore returns the matching port only when Port1's
                // value is 0. A key beyond the last added port throws ArgumentOutOfRangeException.
                return AlcPorts[(int)key];
            }
        }
    }
}
