/*
 * Holds one AlcPort for each port from Port1 up to the given maximum, built in ascending order.
 * The ports are exposed by count, by enumeration in that order, and by a port-number index.
 */
using System.Collections.Generic;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.VNAException;

namespace VallaLio.Impl.VectorStar
{
    class AlcCalPortCollection : IAlcCalPortCollection 
    {
        private List<IAlcPort> alcPorts = null;
        public List<IAlcPort> AlcPorts
        {
            get { return this.alcPorts; }
            set { this.alcPorts = value; }
        }
      
        public AlcCalPortCollection(PortNumberEnum maxPorts)
        {
            this.AlcPorts = new List<IAlcPort>((int)maxPorts);

            //Constructor of the port collection will initialize every 
            //thing to unknown state
            for (PortNumberEnum port = PortNumberEnum.Port1; port <= maxPorts; port++)
            {
                AlcPort alcPort = new AlcPort(port);
                this.AlcPorts.Add(alcPort);
            }
        }


        #region IAlcCalPortCollection Members

        public int Count
        {
            get 
            {
                return this.AlcPorts.Count;
            }
        }

        #endregion

        #region IEnumerable<IAlcPort> Members

        public IEnumerator<IAlcPort> GetEnumerator()
        {
            return this.AlcPorts.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.AlcPorts.GetEnumerator();
        }

        #endregion

        #region IAlcCalPortCollection Members


        /// <summary>
        /// The enum's integer value is used directly as the list position; List&lt;T&gt; throws
        /// ArgumentOutOfRangeException for any position outside 0 to Count minus 1.
        /// </summary>
        public IAlcPort this[PortNumberEnum key]
        {
            get { return this.AlcPorts[(int)key]; }
        }

        #endregion

    }
}
