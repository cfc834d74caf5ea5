/*
 * Keeps one band's start and stop frequency, two control-bit flags and a dictionary of equation
 * collections keyed by MSEqnSrc, built in the constructor with one Pout collection and one Pin
 * collection. The setter methods store the frequencies in plain fields and pass equation info to
 * the BlankMSEqnInfo entries already held in those collections. Each of those entries is cast to
 * BlankMSEqnInfo, so an entry of any other type makes the cast throw InvalidCastException.
 * SetEntireBand copies the Src1 and Src2 Pout entries and the Src1 Pin entry from a dictionary
 * shaped like MSEquations.
 */
using System;
using ObneTec;
using System.Collections.Generic;
using ObneTec.MTEnum;

namespace VallaLio.Impl
{
    internal class BlankMultipleSrcBand : ObneTec.IMultipleSrcBand
    {
        private int bandNum;
        private double strtFreq;
        private double stpFreq;
        private bool extModuleCtrBitEn;
        private bool intModuleCtrBitEn;
        /// <summary>
        /// MSEquations returns this same dictionary object, so any change a caller makes to it is
        /// seen by every setter here.
        /// </summary>
        private IDictionary<MSEqnSrc, IMSEqnInfoCollection> msEqnCollections;

        public BlankMultipleSrcBand()
        {
            this.msEqnCollections = new Dictionary<MSEqnSrc, IMSEqnInfoCollection>();
            // The Pout collection is constructed with 2 and the Pin collection with 1;
            // SetEntireBand later reads Src1 and Src2 from Pout but only Src1 from Pin.
            MSEqnInfoCollection msEqnInfoCollection = new MSEqnInfoCollection(2, MSEqnSrc.Pout);
            msEqnCollections.Add(MSEqnSrc.Pout, msEqnInfoCollection);
            MSEqnInfoCollection msEqnInfoCollectionForPin = new MSEqnInfoCollection(1, MSEqnSrc.Pin);
            msEqnCollections.Add(MSEqnSrc.Pin, msEqnInfoCollectionForPin);
        }
        #region IMultipleSrcBand Members

        /// <summary>
        /// Band  number is constant.
        /// </summary>
        public int BandNum
        {
           get { return bandNum; }
        }

        /// <summary>
        /// Multiple-source equation collections
        /// </summary>
        public IDictionary<MTEnum.MSEqnSrc, IMSEqnInfoCollection> MSEquations
        {
            // Returns the live dictionary, not a copy.
            get { return this.msEqnCollections; }
          
        }

        /// <summary>
        /// Set entire band.
        /// </summary>
        public void SetBandSrcReceiver(double start, double stop, MSEqnSrc eqnSrc,
            SrcEnum srcReceiver, IMSEqnInfo msEquation)
        {
            // The frequencies are stored before the equation, which is the order
            // SetIndividualEqnInfo's summary asks for.
            StartFreq = start;
            StopFreq = stop;
            this.SetIndividualEqnInfo(eqnSrc, srcReceiver, msEquation);
        }

        /// <summary>
        /// Set entire band.
        /// </summary>
        public void SetEntireBand(double start, double stop, IDictionary<MTEnum.MSEqnSrc,
            IMSEqnInfoCollection> msEquations)
        {
            StartFreq = start;
            StopFreq = stop;
            MSEqnSrc eqsrcPout = MSEqnSrc.Pout;
            // The ++ on SrcEnum walks every value numerically from Src1 up to and including Src2.
            for (SrcEnum srcEnum = SrcEnum.Src1;
                srcEnum <= SrcEnum.Src2; srcEnum++)
            {
                // Indexes msEquations and its inner collection with the same keys used for this
                // band, so the input must hold a Pout entry with both Src1 and Src2.
                this.SetIndividualEqnInfo(eqsrcPout, srcEnum, msEquations[eqsrcPout][srcEnum]);
            }
            MSEqnSrc eqsrcPin = MSEqnSrc.Pin;
            SrcEnum srcNum = SrcEnum.Src1;
            // For Pin only the Src1 source is copied; any other Pin source in msEquations is
            // ignored.
            this.SetIndividualEqnInfo(eqsrcPin, srcNum, msEquations[eqsrcPin][srcNum]);
        }

        /// <summary>
        /// Set IndividualEqnInfo...call only after Start/Stop have been set.
        /// </summary>
        public void SetIndividualEqnInfo(MSEqnSrc eqSrc, SrcEnum srcNum, IMSEqnInfo eqnInfo)
        {
            ((BlankMSEqnInfo)(this.MSEquations[eqSrc][srcNum])).SetEqnInfo(eqnInfo);
        }

        /// <summary>
        /// Set IndividualEqnInfo...call only after Start/Stop have been set.
        /// </summary>
        public void SetEquation(MSEqnSrc eqnSrc, SrcEnum srcNum, IMSEqnInfo eqnInfo)
        {
            ((BlankMSEqnInfo)(this.MSEquations[eqnSrc][srcNum])).SetEqnInfo(eqnInfo);
        }

        /// <summary>
        /// Set equation and also frequency range
        /// </summary>
        public void SetEquationWithFreqRange(MSEqnSrc eqnSrc, SrcEnum srcNum, IMSEqnInfo eqnInfo, double start, double stop)
        {
            // As in SetBandSrcReceiver, the range is written first and the equation after it.
            StartFreq = start;
            StopFreq = stop;
            ((BlankMSEqnInfo)(this.MSEquations[eqnSrc][srcNum])).SetEqnInfo(eqnInfo);
        }

        /// <summary>
        /// Set start and stop...
        /// </summary>
        public void SetStartStop(double start, double stop)
        {
            // Updates only the range and leaves the equation entries as they are.
            StartFreq = start;
            StopFreq = stop;
        }

        /// <summary>
        /// Nothing ties StartFreq to StopFreq, so any pair of doubles, including a start above the
        /// stop, is stored as given.
        /// </summary>
        public double StartFreq { get {return this.strtFreq;} set { this.strtFreq = value; } }
        
        public double StopFreq { get { return this.stpFreq; } set { this.stpFreq = value; } }

        /// <summary>
        /// External control bit bit enable/disable
        /// </summary>
        public bool ExtModuleCtrlBitEn
        {
            get
            {
                return this.extModuleCtrBitEn;
            }
            set
            {
                this.extModuleCtrBitEn = value;
            }
        }

        /// <summary>
        /// hard-code control bit enable/disable.
        /// </summary>
        public bool IntModuleCtrlBitEn
        {
            get
            {
                return this.intModuleCtrBitEn;
            }
            set
            {
                this.intModuleCtrBitEn = value;
            }
        }

        public bool IsValidWhenAdd
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }
        #endregion
    }
}
