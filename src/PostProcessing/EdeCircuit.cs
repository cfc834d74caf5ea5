/*
 * Holds the settings of one post-processing circuit and a collection of impedance-transformation
 * ports, and saves both as named key/value pairs through ISerializable. An EdeCircuit is filled by
 * its default constructor, by value constructors, or by copy constructors that copy only the
 * parameters the chosen circuit kind uses. For S4P circuits it also keeps per-term flags and a
 * port-to-port map in dictionaries. The port collection keeps a list of port objects addressed by
 * port-number enum and an active port. Both InitializeFromClone and SetToDefault go through the
 * ActivePort setter, so change subscribers are told after every bulk update.
 */
namespace VallaLio.Impl.PostProcessing
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using MM = ObneTec;
	using MTP = ObneTec.PostProcessing;
	using ObneTec;
	using ObneTec.PostProcessing;
    using System.Runtime.Serialization;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Several properties share one field, so writing one changes the other: ImpedanceEven and
    /// LineImpedance use lineimpedance, LossEven and LineLoss use lineloss, and RelDieletricEven
    /// and RelDielectric use reldielectric.
    /// </summary>
    [Serializable]
    public class EdeCircuit : MTP.IEdeCircuit, ISerializable
	{
		private string s2pfilespec;
        private string s4pFileSpec;
		private bool isSwapPort;
		private MM.MTEnum.EmbedType embedtype;
		private MM.MTEnum.CircuitType circuittype;
		private MM.MTEnum.CalPort calport;
		private double cap1;
		private double ind1;
		private double resistance;
		private double lineloss;
		private double length;
		private double reffrequency;
		private double lineimpedance;
		private double reldielectric;
        /// <summary>
        /// These three fields back the ...Odd properties, and no copy constructor fills them except
        /// for an eGenCoupler circuit.
        /// </summary>
        private double diectricAlt;
        private double impedanceAlt;
        private double lossAlt;
        /// <summary>
        /// No constructor copies circuitId and it is not serialized, so copies and deserialized
        /// instances hold 0 until CircuitId is set.
        /// </summary>
        private int circuitId;
        /// <summary>
        /// Holds one flag per S-parameter term, copied from the source's ignore flags.
        /// </summary>
        private IDictionary<MTEnum.SparamSXPEnum, bool> isS4PTermsIgnored;
        /// <summary>
        /// Maps each port number to a port number; the default constructor makes it the identity
        /// map (Port1 to Port1, Port2 to Port2, and so on).
        /// </summary>
        private IDictionary<MTEnum.PortNumberEnum, MTEnum.PortNumberEnum> s4pPortAssignment;
        /// <summary>
        /// The initializer runs in every constructor of this class, so each instance starts at 1
        /// unless a copy or deserialization replaces it.
        /// </summary>
        private ushort s4pTransmissionTermSetTo = 1;

        #region C'Ctors
        /// <summary>
        /// Unlike the other constructors, it always sets both file specs to empty strings and fills
        /// both S4P dictionaries, so after it IsS4PTermsIgnore and S4PPortsAssignment are never
        /// null.
        /// </summary>
        public EdeCircuit ()
		{
			s2pfilespec = "";
            s4pFileSpec = "";
			isSwapPort = false;
			embedtype = MM.MTEnum.EmbedType.eSeries;
			circuittype = MM.MTEnum.CircuitType.eResistor;
			calport = MM.MTEnum.CalPort.eRcvPort1;
			cap1 = 0;
			ind1 = 0;
			resistance = 0;
			lineloss = 0;
			length = 0;
			reffrequency = 0;
			lineimpedance = 0;
			reldielectric = 0;
            lossAlt = 0;
            impedanceAlt = 0;
            diectricAlt = 0;
            circuitId = 0;
            this.isS4PTermsIgnored = new Dictionary<MTEnum.SparamSXPEnum, bool>();
            this.s4pPortAssignment = new Dictionary<MTEnum.PortNumberEnum, MTEnum.PortNumberEnum>();
            // The loop steps the enum numerically and adds every value from S11 through S44 with
            // false, so each of those keys exists before any indexer read.
            for (MTEnum.SparamSXPEnum ix = MTEnum.SparamSXPEnum.S11; ix <= MTEnum.SparamSXPEnum.S44; ix++)
            {
                this.isS4PTermsIgnored.Add(ix, false);
            }

            for(MTEnum.PortNumberEnum ix = MTEnum.PortNumberEnum.Port1; ix <= MTEnum.PortNumberEnum.Port4; ix++)
            {
                this.s4pPortAssignment.Add(ix, ix);
            }
            this.s4pTransmissionTermSetTo = 1;
		}

		/// <summary>
		/// The S4P file spec stays null, the alternate values stay 0 and both S4P dictionaries stay
		/// null, so IsS4PTermsIgnore returns null for such an instance.
		/// </summary>
		public EdeCircuit (string filespec, bool isSwapPrt, MM.MTEnum.EmbedType embtype, MM.MTEnum.CircuitType ckttype,
			MM.MTEnum.CalPort cport, double c1, double i1, double r, double loss, double len, double frequency, double impedance, double dielectric)
		{
			s2pfilespec = filespec;
			isSwapPort = isSwapPrt;
			embedtype = embtype;
			circuittype = ckttype;
			calport = cport;
			cap1 = c1;
			ind1 = i1;
			resistance = r;
			lineloss = loss;
			length = len;
			reffrequency = frequency;
			lineimpedance = impedance;
			reldielectric = dielectric;
		}

        /// <summary>
        /// Same as the constructor above plus the S4P file spec; the dictionaries still stay null
        /// and the transmission term keeps the 1 from the field initializer.
        /// </summary>
        public EdeCircuit(string filespec, string s4pFile, bool isSwapPrt, MM.MTEnum.EmbedType embtype, MM.MTEnum.CircuitType ckttype,
			MM.MTEnum.CalPort cport, double c1, double i1, double r, double loss, double len, double frequency, double impedance, double dielectric)
		{
			s2pfilespec = filespec;
            s4pFileSpec = s4pFile;
			isSwapPort = isSwapPrt;
			embedtype = embtype;
			circuittype = ckttype;
			calport = cport;
			cap1 = c1;
			ind1 = i1;
			resistance = r;
			lineloss = loss;
			length = len;
			reffrequency = frequency;
			lineimpedance = impedance;
			reldielectric = dielectric;						
		}
		
		/// <summary>
		/// Kind, embed type and cal port are always copied. This constructor does no default setup,
		/// so both dictionaries are null on entry, and only the S4P branch builds them.
		/// </summary>
		public EdeCircuit (EdeCircuitItem ckt)
		{
			embedtype = ckt.EmbedType;
			circuittype = ckt.CircuitType;
			calport = ckt.CalPort;

			// Only the fields that belong to the chosen circuit kind are copied; every other field
			// keeps its default (0, null string, false). A kind not named below (the embedding's
			// modelled circuits) copies every value of the line group. The S2P and S4P file specs
			// are not set to "" here, so they stay null unless the kind copies them.
			switch (circuittype)
			{
				case MM.MTEnum.CircuitType.eBiasTeeHighVoltage:
				case MM.MTEnum.CircuitType.eBiasTeeLowVoltage:
				case MM.MTEnum.CircuitType.eModCrossover:
					cap1 = ckt.Cap1;
					break;
					
				// For these three kinds the item's RefFrequency value ends up in resistance while
				// reffrequency stays 0, so the value has to be read back through Resistance.
				case MM.MTEnum.CircuitType.eFrequencyRatioTerm:
				case MM.MTEnum.CircuitType.eFrequencyOffsetTerm:
				case MM.MTEnum.CircuitType.eConversionGainTerm:
					// Temporarily stuff Resistance value into RefFrequency.
					resistance = ckt.RefFrequency;
					break;

				case MM.MTEnum.CircuitType.eCapacitorShunt:
				case MM.MTEnum.CircuitType.eCapacitorSeries:
				case MM.MTEnum.CircuitType.eCapacitorSeriesLc:
				case MM.MTEnum.CircuitType.eIsoDual:
				case MM.MTEnum.CircuitType.eSOLThru:
				case MM.MTEnum.CircuitType.eLineSeries:
				// Any kind not listed in another case lands here with the named kinds and copies
				// all eight line values; the alternate coupler values stay 0.
				default:
				{
					cap1 = ckt.Cap1;
					ind1 = ckt.Ind1;
					resistance = ckt.Resistance;
					lineloss = ckt.LineLoss;
					length = ckt.Length;
					reffrequency = ckt.RefFrequency;
					lineimpedance = ckt.LineImpedance;
					reldielectric = ckt.RelDielectric;					
          break;
        }

				case MM.MTEnum.CircuitType.eInductorShunt:
				case MM.MTEnum.CircuitType.eInductorSeries:
				case MM.MTEnum.CircuitType.eModTestModulus:
					ind1 = ckt.Ind1;
					break;

				case MM.MTEnum.CircuitType.eS2PFile:
                    s2pfilespec = ckt.S2PFileSpec;
                    isSwapPort = ckt.IsSwapPort;
                    break;

                case MM.MTEnum.CircuitType.eS4PFile:
                    this.s4pFileSpec = ckt.S4PFileSpec;
                    // This assigns the field directly, so the 0/1 check in the
                    // S4PTransmissionTermSetTo setter does not apply; a value of 2 from the item
                    // is kept.
                    this.s4pTransmissionTermSetTo = ckt.S4pTransmissionTermSetTo;
                    // Both dictionaries are always null at this point in this constructor, so
                    // these blocks build identity and all-false defaults before the item's values
                    // overwrite them.
                    if (this.s4pPortAssignment == null)
                    {
                        this.s4pPortAssignment = new Dictionary<MTEnum.PortNumberEnum, MTEnum.PortNumberEnum>();
                        for (MTEnum.PortNumberEnum ix = MTEnum.PortNumberEnum.Port1; ix <= MTEnum.PortNumberEnum.Port4; ix++)
                        {
                            this.s4pPortAssignment.Add(ix, ix);
                        }
                    }
                    if (this.isS4PTermsIgnored == null)
                    {
                        this.isS4PTermsIgnored = new Dictionary<MTEnum.SparamSXPEnum, bool>();
                        for (MTEnum.SparamSXPEnum ix = MTEnum.SparamSXPEnum.S11; ix <= MTEnum.SparamSXPEnum.S44; ix++)
                        {
                            this.isS4PTermsIgnored.Add(ix, false);
                        }
                    }
                    s4pPortAssignment[MTEnum.PortNumberEnum.Port1] = ckt.Port1Port;
                    s4pPortAssignment[MTEnum.PortNumberEnum.Port2] = ckt.Port2Port;
                    s4pPortAssignment[MTEnum.PortNumberEnum.Port3] = ckt.Port3Port;
                    s4pPortAssignment[MTEnum.PortNumberEnum.Port4] = ckt.Port4Port;

                    this.isS4PTermsIgnored[MTEnum.SparamSXPEnum.S11] = ckt.S4P_S11Ignored;
                    this.isS4PTermsIgnored[MTEnum.SparamSXPEnum.S12] = ckt.S4P_S12Ignored;
                    this.isS4PTermsIgnored[MTEnum.SparamSXPEnum.S13] = ckt.S4P_S13Ignored;
                    this.isS4PTermsIgnored[MTEnum.SparamSXPEnum.S14] = ckt.S4P_S14Ignored;
                    this.isS4PTermsIgnored[MTEnum.SparamSXPEnum.S21] = ckt.S4P_S21Ignored;
                    this.isS4PTermsIgnored[MTEnum.SparamSXPEnum.S22] = ckt.S4P_S22Ignored;
                    this.isS4PTermsIgnored[MTEnum.SparamSXPEnum.S23] = ckt.S4P_S23Ignored;
                    this.isS4PTermsIgnored[MTEnum.SparamSXPEnum.S24] = ckt.S4P_S24Ignored;
                    this.isS4PTermsIgnored[MTEnum.SparamSXPEnum.S31] = ckt.S4P_S31Ignored;
                    this.isS4PTermsIgnored[MTEnum.SparamSXPEnum.S32] = ckt.S4P_S32Ignored;
                    this.isS4PTermsIgnored[MTEnum.SparamSXPEnum.S33] = ckt.S4P_S33Ignored;
                    this.isS4PTermsIgnored[MTEnum.SparamSXPEnum.S34] = ckt.S4P_S34Ignored;
                    this.isS4PTermsIgnored[MTEnum.SparamSXPEnum.S41] = ckt.S4P_S41Ignored;
                    this.isS4PTermsIgnored[MTEnum.SparamSXPEnum.S42] = ckt.S4P_S42Ignored;
                    this.isS4PTermsIgnored[MTEnum.SparamSXPEnum.S43] = ckt.S4P_S43Ignored;
                    this.isS4PTermsIgnored[MTEnum.SparamSXPEnum.S44] = ckt.S4P_S44Ignored;

                    break;

				// Only the five line values are copied; cap1, ind1 and resistance stay 0.
				case MM.MTEnum.CircuitType.eMicrostrip:
					reffrequency = ckt.RefFrequency;
					lineimpedance = ckt.LineImpedance;
					length = ckt.Length;
					lineloss = ckt.LineLoss;
					reldielectric = ckt.RelDielectric;
					break;

				// These kinds copy nothing beyond kind, embed type and cal port.
				case MM.MTEnum.CircuitType.eILCoupler:
				case MM.MTEnum.CircuitType.eStripline:
					break;

				// The even values go into the primary fields and the alternate ones into the Alt
				// fields, which is the same pairing the Even/Odd properties read.
				case MM.MTEnum.CircuitType.eGenCoupler:
				{
					reffrequency = ckt.RefFrequency;
					lineimpedance = ckt.LineImpedance;
					impedanceAlt = ckt.ImpedanceAlt;
                    length = ckt.Length;
					lineloss = ckt.LineLoss;
					lossAlt = ckt.LossAlt;
					reldielectric = ckt.RelDielectric;
					diectricAlt = ckt.DiectricAlt;
					break;
				}
			}
		}

        /// <summary>
        /// Unlike the item constructor, this switch has no default branch, so a kind that is not
        /// listed leaves every parameter at 0 and both file specs null.
        /// </summary>
        public EdeCircuit(MTP.IEdeCircuit ckt)
        {
            embedtype = ckt.EmbedType;
            circuittype = ckt.CircuitType;
            calport = ckt.CalPort;

            switch (circuittype)
            {
                case MM.MTEnum.CircuitType.eBiasTeeHighVoltage:
                case MM.MTEnum.CircuitType.eBiasTeeLowVoltage:
                case MM.MTEnum.CircuitType.eModCrossover:
                    cap1 = ckt.Cap1;
                    break;

                case MM.MTEnum.CircuitType.eFrequencyRatioTerm:
                case MM.MTEnum.CircuitType.eFrequencyOffsetTerm:
                case MM.MTEnum.CircuitType.eConversionGainTerm:
                    // Temporarily stuff Resistance value into RefFrequency.
                    resistance = ckt.RefFrequency;
                    break;

                case MM.MTEnum.CircuitType.eCapacitorShunt:
                case MM.MTEnum.CircuitType.eCapacitorSeries:
                case MM.MTEnum.CircuitType.eCapacitorSeriesLc:
                case MM.MTEnum.CircuitType.eIsoDual:
                case MM.MTEnum.CircuitType.eSOLThru:
                case MM.MTEnum.CircuitType.eLineSeries:
                    {
                        cap1 = ckt.Cap1;
                        ind1 = ckt.Ind1;
                        resistance = ckt.Resistance;
                        lineloss = ckt.LineLoss;
                        length = ckt.Length;
                        reffrequency = ckt.RefFrequency;
                        lineimpedance = ckt.LineImpedance;
                        reldielectric = ckt.RelDielectric;
                        break;
                    }

                case MM.MTEnum.CircuitType.eInductorShunt:
                case MM.MTEnum.CircuitType.eInductorSeries:
                case MM.MTEnum.CircuitType.eModTestModulus:
                    ind1 = ckt.Ind1;
                    break;

                case MM.MTEnum.CircuitType.eS2PFile:
                    s2pfilespec = ckt.S2PFileSpec;
                    isSwapPort = ckt.IsSwapPort;
                    break;

                case MM.MTEnum.CircuitType.eS4PFile:
                    this.s4pFileSpec = ckt.S4PFileSpec;
                    // The field is assigned directly here too, bypassing the 0/1 check of the
                    // setter.
                    this.s4pTransmissionTermSetTo = ckt.S4PTransmissionTermSetTo;
                    // Dictionaries created here start empty, and the loops below insert each key
                    // through the indexer setter. The source dictionaries must hold every key from
                    // Port1 to Port4 and from S11 to S44. A missing key makes the source indexer
                    // throw, and a null source dictionary throws NullReferenceException.
                    if (this.s4pPortAssignment == null)
                    {
                        this.s4pPortAssignment = new Dictionary<MTEnum.PortNumberEnum, MTEnum.PortNumberEnum>();
                    }
                    if (this.isS4PTermsIgnored == null)
                    {
                        this.isS4PTermsIgnored = new Dictionary<MTEnum.SparamSXPEnum, bool>();
                    }
                    for (MTEnum.PortNumberEnum ix = MTEnum.PortNumberEnum.Port1; ix <= MTEnum.PortNumberEnum.Port4; ix++)
                    {
                        s4pPortAssignment[ix] = ckt.S4PPortsAssignment[ix];
                    }
                    for (MTEnum.SparamSXPEnum ix = MTEnum.SparamSXPEnum.S11; ix <= MTEnum.SparamSXPEnum.S44; ix++)
                    {
                        this.isS4PTermsIgnored[ix] = ckt.IsS4PTermsIgnore[ix];
                    }
                    break;

                case MM.MTEnum.CircuitType.eMicrostrip:
                    reffrequency = ckt.RefFrequency;
                    lineimpedance = ckt.LineImpedance;
                    length = ckt.Length;
                    lineloss = ckt.LineLoss;
                    reldielectric = ckt.RelDielectric;
                    break;

                case MM.MTEnum.CircuitType.eILCoupler:
                case MM.MTEnum.CircuitType.eStripline:
                    break;

                // Even maps to the primary fields and Odd to the Alt fields, the same pairing this
                // class's own properties use, so copying an EdeCircuit coupler keeps all eight
                // values.
                case MM.MTEnum.CircuitType.eGenCoupler:
                    {
                        reffrequency = ckt.RefFrequency;
                        lineimpedance = ckt.ImpedanceEven;
                        impedanceAlt = ckt.ImpedanceOdd;
                        length = ckt.Length;
                        lineloss = ckt.LossEven;
                        lossAlt = ckt.LossOdd;
                        reldielectric = ckt.RelDieletricEven;
                        diectricAlt = ckt.RelDieletricOdd;
                        break;
                    }
            }
        }
		#endregion

		#region MTP.IEdeCircuit properties
		public string S2PFileSpec { get { return s2pfilespec; } set { s2pfilespec = value; } }
        public string S4PFileSpec { get { return s4pFileSpec; } set { s4pFileSpec = value; } }
		public bool IsSwapPort { get { return isSwapPort; } set { isSwapPort = value; } }
		public MM.MTEnum.EmbedType EmbedType { get { return embedtype; } set { embedtype = value; } }
		public MM.MTEnum.CircuitType CircuitType { get { return circuittype; } set { circuittype = value; } }
		public MM.MTEnum.CalPort CalPort { get { return calport; } set { calport = value; } }
		public double Cap1 { get { return cap1; } set { cap1 = value; } }
		public double Ind1 { get { return ind1; } set { ind1 = value; } }
		public double Resistance { get { return resistance; } set { resistance = value; } }
		public double LineLoss { get { return lineloss; } set { lineloss = value; } }
		public double Length { get { return length; } set { length = value; } }
		public double RefFrequency { get { return reffrequency; } set { reffrequency = value; } }
		public double LineImpedance { get { return lineimpedance; } set { lineimpedance = value; } }
		public double RelDielectric { get { return reldielectric; } set { reldielectric = value; } }
		public int CircuitId { get { return circuitId; } set { circuitId = value; } }

        /// <summary>
        /// The thirteen base keys are required. If one is missing, the SerializationException is
        /// logged and rethrown, so the object is not created.
        /// </summary>
        protected EdeCircuit(SerializationInfo info, StreamingContext context)
        {
            try
            {
                this.calport = (MTEnum.CalPort)info.GetValue("CalPort", typeof(MTEnum.CalPort));
                this.cap1 = info.GetDouble("Cap1");
                this.circuittype = (MTEnum.CircuitType)info.GetValue("CircuitType", typeof(MTEnum.CircuitType));
                this.embedtype = (MTEnum.EmbedType)info.GetValue("EmbedType", typeof(MTEnum.EmbedType)); ;
                this.ind1 = info.GetDouble("Ind1");
                this.isSwapPort = info.GetBoolean("IsSwapPort");
                this.length = info.GetDouble("Length");
                this.lineimpedance = info.GetDouble("LineImpedance");
                this.lineloss = info.GetDouble("LineLoss");
                this.reffrequency = info.GetDouble("RefFreq");
                this.reldielectric = info.GetDouble("RelDielectric");
                this.resistance = info.GetDouble("Resistance");
                this.s2pfilespec = info.GetString("S2pfileSpec");
                // The newer keys are read in order, and the first one that fails silently stops
                // the rest. Values read before the failure stay set, and the others keep their
                // defaults: dictionaries null, transmission term 1 and alternate values 0. For
                // example, data with "S4PFileSpec" but no "DielectricAlt" loads the spec and
                // leaves both dictionaries null.
                try
                {
                    this.s4pFileSpec = info.GetString("S4PFileSpec");
                    this.diectricAlt = info.GetDouble("DielectricAlt");
                    this.impedanceAlt = info.GetDouble("ImpedanceAlt");
                    this.lossAlt = info.GetDouble("LossAlt");
                    this.isS4PTermsIgnored = (IDictionary<MTEnum.SparamSXPEnum, bool>)info.GetValue("S4PTermsIgnored", typeof(IDictionary<MTEnum.SparamSXPEnum, bool>));
                    this.s4pPortAssignment = (IDictionary<MTEnum.PortNumberEnum, MTEnum.PortNumberEnum>)info.GetValue("S4PPortAssignments", typeof(IDictionary<MTEnum.PortNumberEnum, MTEnum.PortNumberEnum>));
                    this.s4pTransmissionTermSetTo = (ushort)info.GetUInt16("S4PTransTerm");
                }
                catch(Exception){}
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in serialization of EdeCircuit.", ex);
                // A bare throw rethrows with the original stack after the event-log entry is
                // written.
                throw;
            }
        }

        /// <summary>
        /// Key strings must match the deserialization constructor exactly, including the spellings
        /// "RefFreq" and "S2pfileSpec". Renaming a key makes saved data fail to load or lose
        /// values. circuitId is not written.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("CalPort", this.calport);
                info.AddValue("Cap1", this.cap1);
                info.AddValue("CircuitType", this.circuittype);
                info.AddValue("EmbedType", this.embedtype);
                info.AddValue("Ind1", this.ind1);
                info.AddValue("IsSwapPort", this.isSwapPort);
                info.AddValue("Length", this.length);
                info.AddValue("LineImpedance", this.lineimpedance);
                info.AddValue("LineLoss", this.lineloss);
                info.AddValue("RefFreq", this.reffrequency);
                info.AddValue("RelDielectric", this.reldielectric);
                info.AddValue("Resistance", this.resistance);
                info.AddValue("S2pfileSpec", this.s2pfilespec);
                // A failure while adding these keys is swallowed. The base keys and any newer keys
                // added before the failure are still written.
                try
                {
                    info.AddValue("S4PFileSpec", this.s4pFileSpec);
                    info.AddValue("DielectricAlt", this.diectricAlt);
                    info.AddValue("ImpedanceAlt", this.impedanceAlt);
                    info.AddValue("LossAlt", this.lossAlt);
                    info.AddValue("S4PTermsIgnored", this.isS4PTermsIgnored);
                    info.AddValue("S4PPortAssignments", this.s4pPortAssignment);
                    info.AddValue("S4PTransTerm", this.s4pTransmissionTermSetTo);
                }
                catch (Exception){}
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of EdeCircuit", ex);
                throw;
            }
        }

        #region IEdeCircuit Members

        /// <summary>
        /// Each Even property reads and writes the same field as its non-paired counterpart
        /// (RelDielectric, LineImpedance, LineLoss), and each Odd property uses the matching Alt
        /// field.
        /// </summary>
        public double RelDieletricEven
        {
            get
            {
                return reldielectric;
            }
            set
            {
                this.reldielectric = value;
            }
        }

        public double RelDieletricOdd
        {
            get
            {
                return diectricAlt;
            }
            set
            {
                this.diectricAlt = value;
            }
        }

        public double ImpedanceOdd
        {
            get
            {
                return impedanceAlt;
            }
            set
            {
                this.impedanceAlt = value;
            }
        }

        public double ImpedanceEven
        {
            get
            {
                return lineimpedance;
            }
            set
            {
                this.lineimpedance = value;
            }
        }

        public double LossEven
        {
            get
            {
                return lineloss;
            }
            set
            {
                this.lineloss = value;
            }
        }

        public double LossOdd
        {
            get
            {
                return lossAlt;
            }
            set
            {
                this.lossAlt = value;
            }
        }

        /// <summary>
        /// Returns the dictionary instance this object holds, not a copy, so callers change the
        /// flags in place. It has no setter and can be null after the value constructors.
        /// </summary>
        public IDictionary<MTEnum.SparamSXPEnum, bool> IsS4PTermsIgnore 
        {
            get
            {
                return this.isS4PTermsIgnored;
            }
        }

        /// <summary>
        /// The setter stores the caller's dictionary reference, so later edits by the caller show
        /// up here.
        /// </summary>
        public IDictionary<MTEnum.PortNumberEnum, MTEnum.PortNumberEnum> S4PPortsAssignment 
        {
            get
            {
                return this.s4pPortAssignment;
            }
            set
            {
                this.s4pPortAssignment = value;
            }
        }

        public ushort S4PTransmissionTermSetTo
        {
            get
            {
                return this.s4pTransmissionTermSetTo;
            }
            set
            {
                // Values other than 0 and 1 are ignored without error; setting 2 on an instance
                // holding 1 leaves 1.
                if(value ==0 ||value==1)
                {
                    this.s4pTransmissionTermSetTo = value;
                }
            }
        }



        #endregion
    }
    #endregion

    /// <summary>
    /// The event handler list is not written by GetObjectData, so a deserialized collection has no
    /// subscribers until handlers are added again.
    /// </summary>
    [Serializable]
    internal class ImpedanceTransformationPortCollection : MTP.IImpedanceTransformationPortCollection, ISerializable
    {
        /// <summary>
        /// The add and remove accessors are MethodImplOptions.Synchronized, which for instance
        /// members locks on this object, so concurrent subscriptions don't overwrite each other.
        /// </summary>
        EventHandler<OneParamEventArg<MTEnum.PortNumberEnum>> activePortChangeHandler;
        private List<MTP.IImpedanceTransformationPort> ports;
        /// <summary>
        /// Holds the enum's zero value until first set. The deserialization constructor leaves it
        /// there when "ActivePort" is missing.
        /// </summary>
        private MTEnum.PortNumberEnum activePort;

        public event EventHandler<OneParamEventArg<MTEnum.PortNumberEnum>> IsActivePortChangeEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                activePortChangeHandler += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                activePortChangeHandler -= value;
            }
        }

        #region Constructors
        /// <summary>
        /// Each port is numbered by its list index: with maxPorts 4, indices 0 to 3 get
        /// PortNumberEnum values 0 to 3, the same mapping the indexer uses. maxPorts 0 gives an
        /// empty list, and a negative value throws from the List constructor. activePort is not set
        /// here, so no event is raised.
        /// </summary>
        internal ImpedanceTransformationPortCollection(int maxPorts, ImpedanceTransformation parent)
        {
            ports = new List<MTP.IImpedanceTransformationPort>(maxPorts);
            for (int ix = 0; ix < maxPorts; ix++)
            {
                MTP.IImpedanceTransformationPort itp = new ImpedanceTransformationPort((MTEnum.PortNumberEnum)ix, parent);
                ports.Add(itp);
            }
        }
        #endregion Constructors
        #region ISerializable members
        /// <summary>
        /// "Ports" is required, so a failure there is logged and rethrown. "ActivePort" is optional
        /// and falls back to the enum's zero value.
        /// </summary>
        protected ImpedanceTransformationPortCollection(SerializationInfo info, StreamingContext context)
        {
            try
            {
                this.ports = (List<MTP.IImpedanceTransformationPort>)info.GetValue("Ports", typeof(List<MTP.IImpedanceTransformationPort>));
                try 
                {                 
                    this.activePort = (MTEnum.PortNumberEnum)info.GetValue("ActivePort", typeof(MTEnum.PortNumberEnum));
                }
                catch (Exception) { }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in serialization of ImpedanceTransformationPortCollection.", ex);
                throw;
            }
        }
        /// <summary>
        /// This is an explicit interface implementation, so it is reached only through an
        /// ISerializable reference, as the formatter does.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                 info.AddValue("Ports", this.ports);
                 try
                 {                
                     info.AddValue("ActivePort", this.activePort);
                 }
                 catch (Exception) { }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of ImpedanceTransformationPortCollection", ex);
                throw;
            }
        }

        #endregion ISerializable members 

        #region MTP.IImpedanceTransformationPortCollection members
        public List<MTP.IImpedanceTransformationPort> Ports
        {
            get
            {
                return this.ports;
            }
            set
            {
                this.ports = value;
            }
        }
        /// <summary>
        /// Count goes through the Ports property, so a null list assigned through the setter makes
        /// it throw.
        /// </summary>
        public int Count
        {
            get { return this.Ports.Count; }
        }

        /// <summary>
        /// The field is updated before the event is raised, so handlers reading ActivePort see the
        /// new value. The event is raised on every assignment, even one that repeats the current
        /// port.
        /// </summary>
        public MTEnum.PortNumberEnum ActivePort
        {
            get { return this.activePort; }
            set 
            { 
                this.activePort = value;
                if (activePortChangeHandler != null)
                {
                    activePortChangeHandler(this, new OneParamEventArg<MTEnum.PortNumberEnum>(this.activePort));
                }
            }
        }
        /// <summary>
        /// The key is cast to int and used as the list index, so a key at or beyond Count throws
        /// ArgumentOutOfRangeException from the List.
        /// </summary>
        public MTP.IImpedanceTransformationPort this[MTEnum.PortNumberEnum key]
        {
            get
            {
                return this.Ports[(int)key];
            }
            internal set
            {
                this.Ports[(int)key] = value;
            }
        }
        #endregion MTP.IImpedanceTransformationPortCollection members
        #region Internal methods
        /// <summary>
        /// Copies resistive, reactive and port values only over the ports both collections have:
        /// with 4 ports here and 2 in the clone, indices 0 and 1 are updated and 2 and 3 keep their
        /// values. Ports here must be ImpedanceTransformationPort instances or the casts throw.
        /// ActivePort is set last through the property, so subscribers are notified once.
        /// </summary>
        internal void InitializeFromClone(MTP.IImpedanceTransformationPortCollection clone)
        {
            try
            {
                // The smaller of the two counts, expressed as the enum, is used as the exclusive
                // upper bound of the loop.
                MTEnum.PortNumberEnum minPorts = (MTEnum.PortNumberEnum)Count;
                if (clone.Count < Count)
                {
                    minPorts = (MTEnum.PortNumberEnum)clone.Count;
                }
                for (MTEnum.PortNumberEnum ix = MTEnum.PortNumberEnum.Port1; ix < minPorts; ix++)
                {
                    double r = clone[ix].Resistive;
                    double x = clone[ix].Reactive;
                    ((ImpedanceTransformationPort)this[ix]).Initialize(r,x);
                    ((ImpedanceTransformationPort)this[ix]).Port = clone[ix].Port;
                }
                ActivePort = (MTEnum.PortNumberEnum)clone.ActivePort;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of ImpedanceTransformation.", ex);
                // Any failure, including a bad cast or an out-of-range clone index, is logged
                // before it is rethrown.
                throw ex;
            }
        }

        internal void SetToDefault()
        {
            try
            {
                // Only port values from Port1 up to but not including Port3 are reset, whatever
                // Count is; ports from Port3 upward keep their values.
                for (MTEnum.PortNumberEnum port = MTEnum.PortNumberEnum.Port1; port < MTEnum.PortNumberEnum.Port3; port++)
                {
                    ((ImpedanceTransformationPort)this[port]).SetToDefault();
                }
                // Assigning through the property raises the change event even when Port1 was
                // already active.
                ActivePort = MTEnum.PortNumberEnum.Port1;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetToDefault of ImpedanceTransformation.", ex);
                throw ex;
            }
        }
        #endregion Internal methods
    }
}
