using System;
using ObneTec.MTEnum;

namespace ObneTec
{
    /// <summary>
    /// Event data for the step an ALC calibration has reached.
    /// </summary>
    public class AlcStepEventArgs : EventArgs
    {
        private PortNumberEnum portNumber;
        private ALCPartialType alcType;
        private LowHighCalBand bandType;

        /// <summary>
        /// Creates the event data for a port, calibration type and band.
        /// </summary>
        public AlcStepEventArgs(PortNumberEnum portNumber, ALCPartialType alcType, LowHighCalBand bandType)
        {
            this.portNumber = portNumber;
            this.alcType = alcType;
            this.bandType = bandType;
        }

        /// <summary>
        /// The port.
        /// </summary>
        public PortNumberEnum PortNumber
        {
            get { return portNumber; }
        }

        /// <summary>
        /// The calibration type.
        /// </summary>
        public ALCPartialType AlcType
        {
            get { return alcType; }
        }

        /// <summary>
        /// The band.
        /// </summary>
        public LowHighCalBand BandType
        {
            get { return bandType; }
        }
    }
}
