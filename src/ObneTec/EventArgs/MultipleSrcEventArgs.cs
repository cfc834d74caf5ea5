using System;
using ObneTec.MTEnum;

namespace ObneTec
{
    /// <summary>
    /// Event data for a change to the multiple source bands, also used to validate a band's equation.
    /// </summary>
    public class MultipleSrcEventArgs : EventArgs
    {
        private MSEventSrc eventSrc;
        private int bandNum;
        private MSEqnSrc eqnSrc = MSEqnSrc.Empty;
        private SrcEnum srcNum;
        private double startFreq;
        private double stopFreq;
        private double multiplier;
        private int divisor;
        private double offset;
        private bool cwFlag;

        /// <summary>
        /// Creates the event data for a change to the band list.
        /// </summary>
        public MultipleSrcEventArgs(MSEventSrc eventSrc)
        {
            this.eventSrc = eventSrc;
        }

        /// <summary>
        /// Creates the event data for a change to a band.
        /// </summary>
        public MultipleSrcEventArgs(IMultipleSrcBand band, MSEventSrc eventSrc)
            : this(eventSrc)
        {
            this.bandNum = band.BandNum;
            this.startFreq = band.StartFreq;
            this.stopFreq = band.StopFreq;
        }

        /// <summary>
        /// Creates the event data for an equation over a frequency range.
        /// </summary>
        public MultipleSrcEventArgs(IMSEqnInfo eqnInfo, double startFreq, double stopFreq)
            : this(eqnInfo, eqnInfo.EqnSrc, startFreq, stopFreq)
        {
        }

        /// <summary>
        /// Creates the event data for an equation of the given kind over a frequency range.
        /// </summary>
        public MultipleSrcEventArgs(IMSEqnInfo eqnInfo, MSEqnSrc eqnSrc, double startFreq, double stopFreq)
        {
            this.eventSrc = MSEventSrc.MSBandFreqRange;
            this.eqnSrc = eqnSrc;
            this.startFreq = startFreq;
            this.stopFreq = stopFreq;
            SetEquation(eqnInfo);
        }

        /// <summary>
        /// Creates the event data for a changed equation of a band.
        /// </summary>
        public MultipleSrcEventArgs(IMultipleSrcBand band, MSEqnSrc eqnSrc, IMSEqnInfo eqnInfo)
            : this(band.BandNum, eqnSrc, eqnInfo.SrcNum, eqnInfo, band.StartFreq, band.StopFreq)
        {
        }

        /// <summary>
        /// Creates the event data for a band's equation over a frequency range.
        /// </summary>
        public MultipleSrcEventArgs(int bandNum, MSEqnSrc eqnSrc, SrcEnum srcNum, IMSEqnInfo eqnInfo, double startFreq, double stopFreq)
            : this(eqnInfo, eqnSrc, startFreq, stopFreq)
        {
            this.bandNum = bandNum;
            this.srcNum = srcNum;
        }

        private void SetEquation(IMSEqnInfo eqnInfo)
        {
            this.srcNum = eqnInfo.SrcNum;
            this.multiplier = eqnInfo.Multiplier;
            this.divisor = eqnInfo.Divisor;
            this.offset = eqnInfo.Offset;
            this.cwFlag = eqnInfo.CwFlag;
        }

        /// <summary>
        /// What changed.
        /// </summary>
        public MSEventSrc EventSrc
        {
            get { return eventSrc; }
        }

        /// <summary>
        /// The band.
        /// </summary>
        public int BandNum
        {
            get { return bandNum; }
        }

        /// <summary>
        /// The kind of equation.
        /// </summary>
        public MSEqnSrc EqnSrc
        {
            get { return eqnSrc; }
        }

        /// <summary>
        /// The source of the equation.
        /// </summary>
        public SrcEnum SrcNum
        {
            get { return srcNum; }
        }

        /// <summary>
        /// The start of the band.
        /// </summary>
        public double StartFreq
        {
            get { return startFreq; }
        }

        /// <summary>
        /// The stop of the band.
        /// </summary>
        public double StopFreq
        {
            get { return stopFreq; }
        }

        /// <summary>
        /// The equation's multiplier.
        /// </summary>
        public double Multiplier
        {
            get { return multiplier; }
        }

        /// <summary>
        /// The equation's divisor.
        /// </summary>
        public int Divisor
        {
            get { return divisor; }
        }

        /// <summary>
        /// The equation's offset.
        /// </summary>
        public double Offset
        {
            get { return offset; }
        }

        /// <summary>
        /// Whether the equation gives a fixed frequency.
        /// </summary>
        public bool CwFlag
        {
            get { return cwFlag; }
        }
    }
}
