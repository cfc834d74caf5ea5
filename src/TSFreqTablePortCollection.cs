/*
 * Builds one port entry for each index from 0 to MaxInternalPort, and returns the entry for a port
 * number by position. Depending on the constructor used, the ports are either linked to a freq
 * table control or left unlinked.
 */
using System.Collections.Generic;
using ObneTec;
using ObneTec.MTEnum;

namespace VallaLio.Impl
{
    class TSFreqTablePortCollection : ITSFreqTablePortCollection
    {
        //This class contains a list of ITSFreqTablePort

        List<ITSFreqTablePort> freqTablePort;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent"></param>
        public TSFreqTablePortCollection(IITSFreqTableControl parent )
        {
            // The initial capacity is MaxInternalPort, but the loop adds one more entry than that,
            // so the list grows once.
            FreqTablePort = new List<ITSFreqTablePort>((int)parent.SysCtrl.Configuration.MaxInternalPort);

            // The loop runs to MaxInternalPort inclusive. Example: MaxInternalPort 2 creates 3
            // ports, at indices 0 to 2.
            for (int index = 0; index <= (int)parent.SysCtrl.Configuration.MaxInternalPort; index++)
            {
                ITSFreqTablePort port = new TSFreqTablePort(parent);                
                FreqTablePort.Add(port);
            }
        }

        /// <summary>
        /// Same layout as the first constructor, but the ports have no control attached, so their
        /// setters only store values.
        /// </summary>
        public TSFreqTablePortCollection(ISystemConfiguration config)
        {
            FreqTablePort = new List<ITSFreqTablePort>((int)config.MaxInternalPort);

            for (int index = 0; index <= (int)config.MaxInternalPort; index++)
            {
                ITSFreqTablePort port = new TSFreqTablePort();
                FreqTablePort.Add(port);
            }
        }

        private List<ITSFreqTablePort> FreqTablePort
        {
            get { return freqTablePort; }
            set { freqTablePort = value; }
        }

        #region ITSFreqTablePortCollection Members

        public IEnumerator<ITSFreqTablePort> GetEnumerator()
        {
            return FreqTablePort.GetEnumerator();
        }

        /// <summary>
        /// The port number's integer value is used as the list index. A value past the last port
        /// makes List throw ArgumentOutOfRangeException.
        /// </summary>
        public ITSFreqTablePort this[PortNumberEnum key]
        {
            get
            {
                return (ITSFreqTablePort)FreqTablePort[(int)key];
            }
        }

        #endregion
    }
}
