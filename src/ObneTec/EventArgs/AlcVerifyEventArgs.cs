using System;
using ObneTec.MTEnum;

namespace ObneTec
{
    /// <summary>
    /// Event data for an ALC verification that failed.
    /// </summary>
    public class AlcVerifyEventArgs : EventArgs
    {
        private PortNumberEnum portNumber;
        private double measuredPwr;
        private double expectedPwr;
        private double verifyFreq;

        /// <summary>
        /// Creates the event data as the signal processor reports it.
        /// </summary>
        public AlcVerifyEventArgs(double measuredPwr, double expectedPwr, double verifyFreq)
        {
            this.measuredPwr = measuredPwr;
            this.expectedPwr = expectedPwr;
            this.verifyFreq = verifyFreq;
        }

        /// <summary>
        /// Creates the event data for the port being calibrated.
        /// </summary>
        public AlcVerifyEventArgs(PortNumberEnum portNumber, double measuredPwr, double expectedPwr, double verifyFreq)
            : this(measuredPwr, expectedPwr, verifyFreq)
        {
            this.portNumber = portNumber;
        }

        /// <summary>
        /// The port.
        /// </summary>
        public PortNumberEnum PortNumber
        {
            get { return portNumber; }
        }

        /// <summary>
        /// The measured power.
        /// </summary>
        public double MeasuredPwr
        {
            get { return measuredPwr; }
        }

        /// <summary>
        /// The expected power.
        /// </summary>
        public double ExpectedPwr
        {
            get { return expectedPwr; }
        }

        /// <summary>
        /// The frequency of the verification.
        /// </summary>
        public double VerifyFreq
        {
            get { return verifyFreq; }
        }
    }
}
