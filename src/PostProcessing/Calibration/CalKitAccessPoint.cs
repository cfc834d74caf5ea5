/*
 * Gathers every calibration kit collection of the post-processing layer behind one object, and
 * gives shortcut properties for often-used kits. The main constructor builds most collections, a
 * W1 reference kit and a file reader/writer, each given either this object or the system control.
 * Binary serialization saves and restores the fourteen collection fields and the W1 kit under
 * fixed keys. The reader/writer, the user-defined index counters and the temporary name are not
 * serialized, so a deserialized instance holds defaults for them. Kit objects reach the system
 * control back through this class, via ConnectorObjects.SysCtrl.
 */
namespace VallaLio.Impl.PostProcessing.Calibration
{
    #region using directives

    using System;
    using System.Runtime.Serialization;
    using ObneTec.PostProcessing.Calibration;
    using ObneTec;
    #endregion using directives

    /// <summary>
    /// Serialized through ISerializable, so only the keys written in GetObjectData come back. The
    /// deserialization constructor passes no ISystemControl to the base.
    /// </summary>
    [Serializable]
    internal class CalKitAccessPoint : MTObjectsWithSystemControl, ICalKitAccessPoint, ISerializable
    {

        #region Private Fields

        /// <summary>
        /// Fourteen collection fields follow. Each is written and read under its own key in
        /// GetObjectData and the deserialization constructor.
        /// </summary>
        private IMicrostripKitCollection microstripKits;
        private ISOLXMicrostripRefModelKitCollection solxMicrostripKits;
        private ISOLXCoaxRefModelKitCollection solxCoaxKits;
        private ISOLXWaveGuideKitCollection solxWaveGuideKits;
        /// <summary>
        /// The main constructor does not create the three AC collections. They stay null until
        /// deserialization or their internal setters assign them, and GetObjectData writes them
        /// even when null.
        /// </summary>
        private IACMicrostripRefModelKitCollection acMicrostripKits;
        private IACCoaxRefModelKitCollection acCoaxKits;
        private IACWaveGuideKitCollection acWaveGuideKits;
        private ISSSTMicrostripRefModelKitCollection ssstMicrostripKits;
        private ISSSTCoaxRefModelKitCollection ssstCoaxKits;
        private ISSLTMicrostripRefModelKitCollection ssltMicrostripKits;
        private ISSLTCoaxRefModelKitCollection ssltCoaxKits;
        private ISSLTWaveGuideKitCollection ssltWaveguideKits;
        private ISSSTWaveGuideKitCollection ssstWaveguideKits;
        private ILRXWaveGuideKitCollection lrxWaveguideKits;
        private IW1Kit w1Kit;
        /// <summary>
        /// Created in the main constructor only; it is neither serialized nor restored, so it is
        /// null on a deserialized instance.
        /// </summary>
        private ICalKitFileReaderWriter calKitFileReaderWriter;
        /// <summary>
        /// Plain counters with no logic in this class; they start at 0 from the constructor or the
        /// field default.
        /// </summary>
        int userDefinedNextAvailableIndex;
        int userDefinedCurrAvailableIndex;
        int tempUserDefinedIndex;

        /// <summary>
        /// Has no initializer, so it is "" after the main constructor but null after
        /// deserialization.
        /// </summary>
        string tempUserDefinedName;
        #endregion
       
        #region Constructor

        internal CalKitAccessPoint(ISystemControl sysCtrl)
            : base(sysCtrl)
        {
            // Assigns the field directly; W1Kit's setter does the same.
            this.w1Kit = new W1RefModelKit(this);

            // The reader/writer receives the system control itself, while each collection below
            // receives this access point as its parent.
            this.CalKitFileReaderWriter = new CalKitFileReaderWriter(sysCtrl);            
            this.MicrostripKits = new MicrostripKitCollection(this);
            this.SOLXMicrostripKits = new SOLXMicrostripRefModelKitCollection(this);
            this.SOLXCoaxKits = new SOLXCoaxRefModelKitCollection(this);
            this.SOLXWaveGuideKits = new SOLXWaveGuideKitCollection(this);
            this.SSSTMicrostripKits = new SSSTMicrostripRefModelKitCollection(this);
            this.SSSTCoaxKits = new SSSTCoaxRefModelKitCollection(this);
            this.SSSTWaveGuideKits = new SSSTWaveGuideKitCollection(this);
            this.SSLTMicrostripKits = new SSLTMicrostripRefModelKitCollection(this);
            this.SSLTCoaxKits = new SSLTCoaxRefModelKitCollection(this);
            this.SSLTWaveGuideKits = new SSLTWaveGuideKitCollection(this);
            this.LRXWaveGuideKits = new LRXWaveGuideKitCollection(this);
            // Counters start at 0 and the temporary name at "", matching what GetObjectData leaves
            // out.
            this.UserDefinedNextAvailableIndex = 0;
            this.UserDefinedCurrAvailableIndex = 0;
            this.tempUserDefinedIndex = 0;
            this.tempUserDefinedName = "";
        }

        private CalKitAccessPoint(SerializationInfo info, StreamingContext context)
        {
            // Each key must match GetObjectData exactly, including casing such as
            // "SolxMicrostripKits" versus the SOLX property names; a renamed key makes GetValue
            // throw and the whole load fail.
            try
            {
                this.microstripKits = (IMicrostripKitCollection)info.GetValue("MicrostripKits", typeof(IMicrostripKitCollection));
                this.solxMicrostripKits = (ISOLXMicrostripRefModelKitCollection)info.GetValue("SolxMicrostripKits", typeof(ISOLXMicrostripRefModelKitCollection));
                this.solxCoaxKits = (ISOLXCoaxRefModelKitCollection)info.GetValue("SolxCoaxKits", typeof(ISOLXCoaxRefModelKitCollection));
                this.solxWaveGuideKits = (ISOLXWaveGuideKitCollection)info.GetValue("SolxWaveGuideKits", typeof(ISOLXWaveGuideKitCollection));
                this.acMicrostripKits = (IACMicrostripRefModelKitCollection)info.GetValue("ACMicrostripKits", typeof(IACMicrostripRefModelKitCollection));
                this.acCoaxKits = (IACCoaxRefModelKitCollection)info.GetValue("ACCoaxKits", typeof(IACCoaxRefModelKitCollection));
                this.acWaveGuideKits = (IACWaveGuideKitCollection)info.GetValue("ACWaveGuideKits", typeof(IACWaveGuideKitCollection));
                this.ssstMicrostripKits = (ISSSTMicrostripRefModelKitCollection)info.GetValue("SsstMicrostripKits", typeof(ISSSTMicrostripRefModelKitCollection));
                this.ssstCoaxKits = (ISSSTCoaxRefModelKitCollection)info.GetValue("SsstCoaxKits", typeof(ISSSTCoaxRefModelKitCollection));
                this.ssltMicrostripKits = (ISSLTMicrostripRefModelKitCollection)info.GetValue("SsltMicrostripKits", typeof(ISSLTMicrostripRefModelKitCollection));
                this.ssltCoaxKits = (ISSLTCoaxRefModelKitCollection)info.GetValue("SsltCoaxKits", typeof(ISSLTCoaxRefModelKitCollection));
                this.ssltWaveguideKits = (ISSLTWaveGuideKitCollection)info.GetValue("SsltWaveguideKits", typeof(ISSLTWaveGuideKitCollection));
                this.ssstWaveguideKits = (ISSSTWaveGuideKitCollection)info.GetValue("SsstWaveguideKits", typeof(ISSSTWaveGuideKitCollection));
                this.lrxWaveguideKits = (ILRXWaveGuideKitCollection)info.GetValue("LRXWaveguideKits", typeof(ILRXWaveGuideKitCollection));
                // Unlike the others, the W1 kit is requested as the concrete W1RefModelKit type,
                // so the stored value must be that class or derive from it.
                this.w1Kit = (W1RefModelKit)info.GetValue("W1Kit", typeof(W1RefModelKit));

            }
            catch (System.Exception e)
            {
                // Logged and rethrown, so no partly built access point is returned.
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of CalKitAccessPoint.", e);
                throw e;
            }
        }

        #endregion
    
        #region ISerializable Members
        /// <summary>
        /// Explicit implementation, reached through the ISerializable interface; it is not a public
        /// member of this class.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // Fifteen values are written: the fourteen collections and the W1 kit. The
                // reader/writer, counters and temporary name are left out.
                info.AddValue("MicrostripKits", this.microstripKits);
                info.AddValue("SolxMicrostripKits", this.solxMicrostripKits);
                info.AddValue("SolxCoaxKits", this.solxCoaxKits);
                info.AddValue("SolxWaveGuideKits", this.solxWaveGuideKits);
                info.AddValue("ACMicrostripKits", this.acMicrostripKits);
                info.AddValue("ACCoaxKits", this.acCoaxKits);
                info.AddValue("ACWaveGuideKits", this.acWaveGuideKits);
                info.AddValue("SsstMicrostripKits", this.ssstMicrostripKits);
                info.AddValue("SsstCoaxKits", this.ssstCoaxKits);
                info.AddValue("SsltMicrostripKits", this.ssltMicrostripKits);
                info.AddValue("SsltCoaxKits", this.ssltCoaxKits);
                info.AddValue("SsltWaveguideKits", this.ssltWaveguideKits);
                info.AddValue("SsstWaveguideKits", this.ssstWaveguideKits);
                info.AddValue("LRXWaveguideKits", this.lrxWaveguideKits);
                info.AddValue("W1Kit", this.w1Kit);
            }
            catch (System.Exception e)
            {
                // Logged and rethrown, so the serializer call fails as a whole.
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of CalKitAccessPoint.", e);
                throw e;
            }
        }

        #endregion
        internal void CleanUpObjects()
        {
            
        }

        /// <summary>
        /// Plain get/set with no checks; see the field comments for startup and
        /// post-deserialization values.
        /// </summary>
        public string TempUserDefinedName
        {
            get
            {
                return this.tempUserDefinedName;
            }
            set
            {
                this.tempUserDefinedName = value;
            }
        }

        public int TempUserDefinedIndex
        {
            get
            {
                return this.tempUserDefinedIndex;
            }
            set
            {
                this.tempUserDefinedIndex = value;
            }
        }

        /// <summary>
        /// Accepts any int, negative included, with no range check.
        /// </summary>
        public int UserDefinedNextAvailableIndex
        {
            get
            {
                return this.userDefinedNextAvailableIndex;
            }
            set
            {
                this.userDefinedNextAvailableIndex = value;
            }
        }

        public int UserDefinedCurrAvailableIndex
        {
            get
            {
                return this.userDefinedCurrAvailableIndex;
            }
            set
            {
                this.userDefinedCurrAvailableIndex = value;
            }
        }

        /// <summary>
        /// Public read, internal write. Only code in this assembly can swap a collection, and the
        /// constructor assigns most of them through these setters.
        /// </summary>
        public IMicrostripKitCollection MicrostripKits
        {
            get
            {
                return this.microstripKits;
            }
            internal set
            {
                this.microstripKits = value; ;
            }
        }

        public ISOLXMicrostripRefModelKitCollection SOLXMicrostripKits
        {
            get
            {
                return this.solxMicrostripKits;
            }
            internal set
            {
                this.solxMicrostripKits = value;
            }
        }

        public ISOLXCoaxRefModelKitCollection SOLXCoaxKits
        {
            get
            {
                return this.solxCoaxKits;
            }
            internal set
            {
                this.solxCoaxKits = value;
            }
        }

        public ISOLXWaveGuideKitCollection SOLXWaveGuideKits
        {
            get
            {
                return this.solxWaveGuideKits;
            }
            internal set
            {
                this.solxWaveGuideKits = value;
            }
        }

        public IACMicrostripRefModelKitCollection ACMicrostripKits
        {
            get
            {
                return this.acMicrostripKits;
            }
            internal set
            {
                this.acMicrostripKits = value;
            }
        }

        public IACCoaxRefModelKitCollection ACCoaxKits
        {
            get
            {
                return this.acCoaxKits;
            }
            internal set
            {
                this.acCoaxKits = value;
            }
        }

        public IACWaveGuideKitCollection ACWaveGuideKits
        {
            get
            {
                return this.acWaveGuideKits;
            }
            internal set
            {
                this.acWaveGuideKits = value;
            }
        }

        public ISSSTMicrostripRefModelKitCollection SSSTMicrostripKits
        {
            get
            {
                return this.ssstMicrostripKits;
            }
            internal set
            {
                this.ssstMicrostripKits = value;
            }
        }

        public ISSSTCoaxRefModelKitCollection SSSTCoaxKits
        {
            get
            {
                return this.ssstCoaxKits;
            }
            internal set
            {
                this.ssstCoaxKits = value;
            }
        }

        public ISSLTMicrostripRefModelKitCollection SSLTMicrostripKits
        {
            get
            {
                return this.ssltMicrostripKits;
            }
            internal set
            {
                this.ssltMicrostripKits = value;
            }
        }

        public ISSLTCoaxRefModelKitCollection SSLTCoaxKits
        {
            get
            {
                return this.ssltCoaxKits;
            }
            internal set
            {
                this.ssltCoaxKits = value;
            }
        }

        public ISSLTWaveGuideKitCollection SSLTWaveGuideKits
        {
            get
            {
                return this.ssltWaveguideKits;
            }
            internal set
            {
                this.ssltWaveguideKits = value;
            }
        }

        public ISSSTWaveGuideKitCollection SSSTWaveGuideKits
        {
            get
            {
                return this.ssstWaveguideKits;
            }
            internal set
            {
                this.ssstWaveguideKits = value;
            }
        }

        public ILRXWaveGuideKitCollection LRXWaveGuideKits
        {
            get
            {
                return this.lrxWaveguideKits;
            }
            internal set
            {
                this.lrxWaveguideKits = value;
            }
        }
        /// <summary>
        /// Not part of serialization; a deserialized access point returns null here unless it is
        /// set again.
        /// </summary>
        public ICalKitFileReaderWriter CalKitFileReaderWriter
        {
            get
            {
                return this.calKitFileReaderWriter;
            }
            internal set
            {
                this.calKitFileReaderWriter = value;
            }
        }

        #region ICalKitAccessPoint Members
        /// <summary>
        /// Each Mil shortcut indexes MicrostripKits by a fixed id. What a missing id returns
        /// depends on the collection's indexer, and a null collection throws
        /// NullReferenceException.
        /// </summary>
        public IMicroStripKit MilKit10
        {
            get { return this.MicrostripKits[CalKitConst.MicrostripKitId.MicrostripKit10]; }
        }

        public IMicroStripKit MilKit15
        {
            get { return this.MicrostripKits[CalKitConst.MicrostripKitId.MicrostripKit15]; }
        }

        public IMicroStripKit MilKit25
        {
            get { return this.MicrostripKits[CalKitConst.MicrostripKitId.MicrostripKit25]; }
        }


        /// <summary>
        /// These coax shortcuts all read SOLXCoaxKits, each with a different connector id.
        /// Replacing that collection through its setter changes every result below.
        /// </summary>
        public ISOLXCoaxRefModelKit GPC3P5Kit
        {
            get { return this.SOLXCoaxKits[CalKitConst.SOLXCoaxialConnectorId.FmGpc3p5]; }
        }

        public ISOLXCoaxRefModelKit GPC7Kit
        {
            get { return this.SOLXCoaxKits[CalKitConst.SOLXCoaxialConnectorId.MGpc7]; }
        }


        public ISOLXCoaxRefModelKit KConnKit
        {
            get { return this.SOLXCoaxKits[CalKitConst.SOLXCoaxialConnectorId.KConn2p92]; }
        }

        public ISOLXCoaxRefModelKit NConn75Kit
        {
            get { return this.SOLXCoaxKits[CalKitConst.SOLXCoaxialConnectorId.Nconn75]; }
        }

        public ISOLXCoaxRefModelKit NConnKit
        {
            get { return this.SOLXCoaxKits[CalKitConst.SOLXCoaxialConnectorId.Nconn50]; }
        }

        public ISOLXCoaxRefModelKit SMAKit
        {
            get { return this.SOLXCoaxKits[CalKitConst.SOLXCoaxialConnectorId.SMA50]; }
        }

        public ISOLXCoaxRefModelKit SevenSixteenKit
        {
            get { return this.SOLXCoaxKits[CalKitConst.SOLXCoaxialConnectorId.SevenSixteen]; }
        }

        public ISOLXCoaxRefModelKit TNCKit
        {
            get { return this.SOLXCoaxKits[CalKitConst.SOLXCoaxialConnectorId.TNC50]; }
        }

        public ISOLXCoaxRefModelKit TwoPointFourKit
        {
            get { return this.SOLXCoaxKits[CalKitConst.SOLXCoaxialConnectorId.FmF2p4]; }
        }

        public ISOLXCoaxRefModelKit VConnKit
        {
            get { return this.SOLXCoaxKits[CalKitConst.SOLXCoaxialConnectorId.VConn2p4]; }
        }

        /// <summary>
        /// Returns the stored field, not a collection lookup, so it is the kit built in the
        /// constructor or restored under the "W1Kit" key.
        /// </summary>
        public IW1Kit W1Kit
        {
            get { return this.w1Kit; }
            internal set { this.w1Kit = value; }
        }
        #endregion


    }
}
