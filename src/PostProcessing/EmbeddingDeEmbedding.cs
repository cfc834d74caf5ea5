/*
 * Keeps an ordered list of embedding/de-embedding circuits for one channel and applies them by
 * rewriting that channel's calibration error coefficients. Turning the feature on checks the
 * circuits' ports against the current calibration, snapshots the live coefficient collection into
 * savedCoefCol, and then feeds each circuit, as file data or a generated circuit model, to the
 * calibration module in list order. Turning it off copies the snapshot back and reloads the terms
 * into the calibration module. The list-wide setters rebuild the effect by restoring first and
 * then applying again, while the per-field accessors only edit circuit objects. Circuit lists can
 * be saved to and recalled from XML, and the object's state round-trips through ISerializable.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using ObneTec;
using ObneTec.MTEnum;
using VallaLio.Impl.ActionClass;
using VallaLio.Impl.PostProcessing.Calibration;
using ObneTec.PostProcessing;
using ObneTec.PostProcessing.Calibration;
using Rendalor.Calibration;

#endregion

namespace VallaLio.Impl.PostProcessing
{
    using CalPort = ObneTec.MTEnum.CalPort;

    /// <summary>
    /// Implements IEmbeddingDeembedding on top of PostProcessingControlBase. Its state is emblist,
    /// the isOn flag that this class reads and writes, savedCoefCol, the class-level S4P
    /// ignore-term and port-assignment maps, the transmission term value, and fourPortDutMatrix.
    /// The custom ISerializable handling decides which of these are written.
    /// </summary>
    [Serializable]
    class EmbeddingDeembedding : PostProcessingControlBase, IEmbeddingDeembedding, System.Runtime.Serialization.ISerializable
    {
        #region Constructors
        private const int ZERO = 0;
        /// <summary>
        /// Backing delegate for IsOnChangedEvent. It is marked NonSerialized, so subscribers are
        /// not written with the object and it starts out null after deserialization. Every raise
        /// site checks it for null first.
        /// </summary>
        [field: NonSerialized]
        private EventHandler sl ;
        #region Member Varaibles

        /// <summary>
        /// Circuits in the order they are applied. The single-value properties below act on the
        /// last element. The plain indexed Set/Get methods take a zero-based index, while the
        /// per-circuit S4P methods go through CheckCircuitIndex, which is one-based. AddListItem
        /// and RecallCircuits keep the count at 50 or below.
        /// </summary>
        private List<EdeCircuit> emblist;

        #endregion Memeber Variables

        #region Public Events
        /// <summary>
        /// Subscribers receive OneParamEventArg&lt;bool&gt; arguments that carry the on state. The
        /// accessors are marked Synchronized, so each one takes a lock on this instance and an add
        /// cannot interleave with a remove.
        /// </summary>
        public override event EventHandler IsOnChangedEvent
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { sl += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { sl -= value; }
        }
        #endregion Public Events
        /// <summary>
        /// Default Construcor.
        /// </summary>
        /// <param name="action"></param>
        public EmbeddingDeembedding(IIActionClass action) : base(action)
        {
            // Builds the defaults: an empty list, calfileinvalid true so the first CheckForTempCal
            // writes a temp cal, no ignored S4P terms, an identity port assignment, transmission
            // term 1 and an empty four-port DUT matrix.
            emblist = new List<EdeCircuit>();
            ignorethis = false;
            calfileinvalid = true;         
            isS4PTermsIgnored = new Dictionary<SparamSXPEnum, bool>();
            s4pPortAssignment = new Dictionary<PortNumberEnum, PortNumberEnum>();

            // Initialize with defautl value
            for (SparamSXPEnum p = SparamSXPEnum.SP_SXP12; p <= SparamSXPEnum.SP_SXP48; p++)
            {
                // Adds one key per enum value from SP_SXP12 through SP_SXP48 in numeric order,
                // each starting as not ignored. Add would throw on a duplicate key, which cannot
                // occur because the map was just created.
                isS4PTermsIgnored.Add(p, false); 
            }

            // Intialized with dfaultl value
            for (PortNumberEnum p = PortNumberEnum.PORT_ONE; p <= PortNumberEnum.PORT_FOUR; p++)
            {
                // Each port from PORT_ONE to PORT_FOUR maps to itself.
                s4pPortAssignment.Add(p, p);  // assigned by default
            }


            // Repeats the field initializer. S4PTransmissionTermSetTo only ever admits 0 or 1.
            s4pTransmissionTermSetTo = 1;
            fourPortDutMatrix = new Dictionary<TransmissionPort, IS4PData>();
        }
        #endregion Consturctors
        #region Serialization methods

        /// <summary>
        /// Deserialization constructor. EmbedList and IsOn must be present; a missing key or a
        /// failed cast there is logged and rethrown. The S4P maps are rebuilt with defaults before
        /// the optional reads, so they stay usable when the stored values are absent.
        /// fourPortDutMatrix is not assigned here and stays null.
        /// </summary>
        protected EmbeddingDeembedding(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                emblist = (List<EdeCircuit>)info.GetValue("EmbedList", typeof(List<EdeCircuit>));
                isOn = info.GetBoolean("IsOn");
                isS4PTermsIgnored = new Dictionary<SparamSXPEnum, bool>();
                SetS4PIgnoreTermsAs(false);
                s4pPortAssignment = new Dictionary<PortNumberEnum, PortNumberEnum>();
                DefaultS4PPortAssignment();
                // A failure from here on is swallowed, and the fields not yet read keep their
                // defaults. The list and the on flag are required, and a failure reading them is
                // logged and rethrown.
                try
                {
                    // SavedCoefList is read only when the stored on flag is true, which matches
                    // GetObjectData, since it writes the snapshot only in that case. When the flag
                    // is off, savedCoefCol stays null and a later UpdateEmbedding(false) restores
                    // nothing.
                    if (isOn)            
                        savedCoefCol = (IRFCalCoefficientCollection)info.GetValue("SavedCoefList", typeof(IRFCalCoefficientCollection));

                    // These assignments replace the default maps built above with the stored
                    // instances. If this read throws, the two reads after it are skipped, and the
                    // port map and the transmission term keep their defaults.
                    isS4PTermsIgnored = (IDictionary<SparamSXPEnum, bool>)info.GetValue("S4PTermsIgnored", typeof(IDictionary<SparamSXPEnum, bool>));

                    s4pPortAssignment = (IDictionary<PortNumberEnum, PortNumberEnum>)info.GetValue("S4PPortAssignments", typeof(IDictionary<PortNumberEnum, PortNumberEnum>));

                    // The field is a ushort and AddValue wrote it as one, so GetUInt16 reads it
                    // back as the same type. When the value is absent, the field initializer's 1
                    // remains.
                    s4pTransmissionTermSetTo = info.GetUInt16("S4PTransTerm");
                }
                catch { }
               
            }
            catch (Exception exc)
            {
                // The exception is logged and then rethrown, so deserializing the enclosing object
                // graph fails.
                MtELWrapper.WriteErrorToEventLog("Error in serialization of EmbeddingDeembedding.", exc);
                throw;
            }
        }


        #region ISerializable Members
        /// <summary>
        /// Writes the same keys that the deserialization constructor reads. A failure writing IsOn
        /// or EmbedList is logged and rethrown. A failure among the optional values is swallowed,
        /// and the values after the failing one are simply left out.
        /// </summary>
        void System.Runtime.Serialization.ISerializable.GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                info.AddValue("IsOn", isOn);
                info.AddValue("EmbedList", emblist);
                try
                {
                    // The coefficient snapshot only matters while embedding is on, so it is
                    // written only then.
                    if (isOn)
                        info.AddValue("SavedCoefList", savedCoefCol);

                    info.AddValue("S4PTermsIgnored", isS4PTermsIgnored);
                    info.AddValue("S4PPortAssignments", s4pPortAssignment);
                    info.AddValue("S4PTransTerm", s4pTransmissionTermSetTo);
                }
                catch { }
            
            }
            catch (Exception exc)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of EmbeddingDeemebdding", exc);
                throw;
            }
        }

        #endregion
        #endregion

        #region Setup Methods
        /// <summary>
        /// PRIVATE - Sets all assignment to default.
        /// </summary>
        private void DefaultS4PPortAssignment()
        {
            // Resets each port from PORT_ONE to PORT_FOUR to map to itself. It uses the indexer,
            // so existing keys are overwritten and missing ones are added.
            for (PortNumberEnum p = PortNumberEnum.PORT_ONE; p <= PortNumberEnum.PORT_FOUR; p++)
            {
                s4pPortAssignment[p] = p;
            }
        }
        /// <summary>
        /// PRIVATE - Sets the port assigned to the PortNumberEnum key.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="val"></param>
        private void SetS4PPortAssignmentAs(PortNumberEnum key, PortNumberEnum val)
        {
            s4pPortAssignment[key] = val;
        }

        /// <summary>
        /// PRIVATE - Set all ignore transmission terms to this specified value.
        /// </summary>
        /// <param name="val"></param>
        private void SetS4PIgnoreTermsAs(bool val)
        {
            // Locks the map object returned by IsS4PTermsIgnore, which is the same instance as
            // isS4PTermsIgnored, while it sets every key from SP_SXP12 to SP_SXP48 to the same
            // value. The lock statement throws if that map is null.
            lock (IsS4PTermsIgnore)
            {
                for (SparamSXPEnum p = SparamSXPEnum.SP_SXP12; p <= SparamSXPEnum.SP_SXP48; p++)
                {
                    isS4PTermsIgnored[p] = val;
                }
            }
        }
        /// <summary>
        /// PRIVATE - Sets SparamSxpEnum key to the specified value.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="val"></param>
        private void SetS4PIgnoreTermsAs(SparamSXPEnum key, bool val)
        {
            isS4PTermsIgnored[key] = val;
        }
        /// <summary>
        /// Clones another embedding/deembedding.
        /// </summary>
        /// <param name="clone"></param>
        public void InitializeFromClone(IEmbeddingDeembedding clone)
        {
            // Copies the circuit list, the on flag, the saved coefficients and the S4P maps from
            // another instance. Each circuit from the clone is cast to EdeCircuit and added as it
            // is, with no copy made. isOn is assigned directly, so the IsOn setter's validation,
            // coefficient update and event are all skipped.
            emblist.Clear();
            for (int p = 0; p < clone.EmbedList.Count; p++)
            {
                emblist.Add((EdeCircuit)clone.EmbedList[p]);
            }
            isOn = clone.IsOn;
            // Failures from here on are swallowed. For example, a key missing from the clone's
            // maps stops the copy at that key, and the remaining keys keep their current values.
            try
            {
                // The snapshot is taken over only when the clone is on. Otherwise this instance
                // keeps its previous savedCoefCol.
                if (isOn)
                    savedCoefCol = clone.SavedCoefCol;

                for (SparamSXPEnum key = SparamSXPEnum.SP_SXP12; key <= SparamSXPEnum.SP_SXP48; key++)
                {
                    SetS4PIgnoreTermsAs(key, clone.IsS4PTermsIgnore[key]);
                }

                for (PortNumberEnum key = PortNumberEnum.PORT_ONE; key <= PortNumberEnum.PORT_FOUR; key++)
                {
                    SetS4PPortAssignmentAs(key, clone.S4PPortsAssignment[key]);
                }
            }
            catch { }

            
        }
        /// <summary>
        /// Resets to defaults by writing isOn directly, so no coefficients are restored and no
        /// IsOnChangedEvent is raised. calfileinvalid is set so that the next CheckForTempCal
        /// rewrites the temp cal. fourPortDutMatrix, savedCoefCol and s4pTransmissionTermSetTo are
        /// left as they are.
        /// </summary>
        public  void DefaultSetup()
        {
            isOn = false;
            calfileinvalid = true;
            emblist.Clear();
            SetS4PIgnoreTermsAs(false);
            DefaultS4PPortAssignment();

        }

        public List<IEdeCircuit> EmbedList
        {
            get
            {
                // Returns a fresh list that holds the same circuit objects. Adding or removing
                // items in the returned list does not change emblist, but changing a circuit's
                // fields through it does.
                List<IEdeCircuit> cktlist = new List<IEdeCircuit>();
                foreach (EdeCircuit ckt in emblist)
                {
                    cktlist.Add(ckt);
                }
                return cktlist;
            }
            set
            {
                // Replaces the contents. Each item must be an EdeCircuit, or the foreach cast
                // throws after the list has already been cleared and partly refilled.
                emblist.Clear();
                foreach (EdeCircuit ckt in value)
                {
                    emblist.Add(ckt);
                }
                // When the feature is on, the effect is rebuilt. UpdateEmbedding(false) first puts
                // the saved snapshot back into the calibration, then UpdateEmbedding(true)
                // validates the new list, takes a fresh snapshot and applies it. Swapping the two
                // calls would take the new snapshot before the saved coefficients are copied back.
                if (IsOn)
                {
                    UpdateEmbedding(false);
                    UpdateEmbedding(true);
                }
            }
        }
        public void ClearList()
        {
            emblist.Clear();
        }
        public void AddListItem()
        {
            // At most 50 circuits are allowed: with 50 already present, a 51st raises a range
            // VNAArgumentException. The new circuit has EdeCircuit's default values and becomes
            // the target of the last-item properties.
            if ((null != emblist) && (emblist.Count >= 50))
            {
                throw new ObneTec.VNAException.VNAArgumentException(ObneTec.VNAException.ExceptionEnum.VN_ARGUMENT_EXCEPTION_ENUM_GENERIC_ERROR_RANGE, "Networks exceed max allowed.", "EmbeddingDeembedding");
            }
            emblist.Add(new EdeCircuit());
        }
        public int ItemCount
        {
            get { return emblist.Count; }
        }
        public void DeleteItem(int index)
        {
            // The index is zero-based, and RemoveAt throws ArgumentOutOfRangeException for an
            // index outside 0..Count-1. Removing a circuit does not touch the calibration
            // coefficients.
            emblist.RemoveAt(index);
        }
        /// <summary>
        /// Last-item pattern: the getter returns the last circuit's value, or a default ("" here)
        /// when the list is empty. The setter writes to the last circuit and does nothing on an
        /// empty list. The single-value properties below follow the same rule, each with its own
        /// default.
        /// </summary>
        public string S2PFilespec
        {

            get
            {
                string val = "";
                if (emblist.Count > 0)
                    val = emblist[emblist.Count - 1].S2PFileSpec;
                return val;
            }
            set
            {
                if (emblist.Count > ZERO)
                    emblist[emblist.Count - 1].S2PFileSpec = value;
            }
        }
        /// <summary>
        /// Indexed pattern: i is zero-based. The setter ignores an out-of-range index, and the
        /// matching getter returns the type's default instead of throwing. Example: with 2
        /// circuits, SetS2PFilespec(2, x) changes nothing and GetS2PFilespec(2) returns "".
        /// </summary>
        public void SetS2PFilespec(int i, string value)
        {

            if ((i >= ZERO) && (i < emblist.Count))
                emblist[i].S2PFileSpec = value;

        }
        public string GetS2PFilespec(int i)
        {
            string val = "";
            if ((i >= ZERO) && (i < emblist.Count))
                val = emblist[i].S2PFileSpec;
            return val;
        }
        /// <summary>
        /// ApplyEmbedding loads this path only for S4P_FILE circuits.
        /// </summary>
        public string S4PFilespec
        {

            get
            {
                string val = "";
                if (emblist.Count > 0)
                    val = emblist[emblist.Count - 1].S4PFileSpec;
                return val;
            }
            set
            {
                if (emblist.Count > ZERO)
                    emblist[emblist.Count - 1].S4PFileSpec = value;
            }
        }
        public void SetS4PFilespec(int i, string value)
        {

            if ((i >= ZERO) && (i < emblist.Count))
                emblist[i].S4PFileSpec = value;

        }
        public string GetS4PFilespec(int i)
        {
            string val = "";
            if ((i >= ZERO) && (i < emblist.Count))
                val = emblist[i].S4PFileSpec;
            return val;
        }
        /// <summary>
        /// ApplyEmbedding reads this flag only for S2P_FILE circuits, and calls SwapS2PData after
        /// loading the file when it is set.
        /// </summary>
        public bool IsSwapPort
        {

            get
            {
                bool val = false;
                if (emblist.Count > 0)
                    val = emblist[emblist.Count - 1].IsSwapPort;
                return val;
            }
            set
            {
                if (emblist.Count > ZERO)
                    emblist[emblist.Count - 1].IsSwapPort = value;
            }
        }
        public void SetIsSwapPort(int i, bool value)
        {

            if ((i >= ZERO) && (i < emblist.Count))
                emblist[i].IsSwapPort = value;

        }
        public bool GetIsSwapPort(int i)
        {
            bool val = false;
            if ((i >= ZERO) && (i < emblist.Count))
                val = emblist[i].IsSwapPort;
            return val;
        }
        /// <summary>
        /// An empty list yields the EmbedType whose numeric value is 0. For each circuit, the
        /// EmbedType is passed to PerformEmbedDeembed.
        /// </summary>
        public EmbedType embedType
        {

            get
            {
                EmbedType val = 0;
                if (emblist.Count > 0)
                    val = emblist[emblist.Count - 1].EmbedType;
                return val;
            }
            set
            {
                if (emblist.Count > ZERO)
                    emblist[emblist.Count - 1].EmbedType = value;
            }
        }

        public void SetembedType(int i, EmbedType value)
        {

            if ((i >= ZERO) && (i < emblist.Count))
                emblist[i].EmbedType = value;

        }
        public EmbedType GetembedType(int i)
        {
            EmbedType val = 0;
            if ((i >= ZERO) && (i < emblist.Count))
                val = emblist[i].EmbedType;
            return val;
        }
        /// <summary>
        /// CircuitType picks the branch of ApplyEmbedding that builds the circuit's data. An empty
        /// list yields the value whose numeric value is 0.
        /// </summary>
        public CircuitType circuitType
        {
            get
            {
                CircuitType val = 0;
                if (emblist.Count > 0)
                    val = emblist[emblist.Count - 1].CircuitType;
                return val;
            }
            set
            {
                if (emblist.Count > ZERO)
                    emblist[emblist.Count - 1].CircuitType = value;
            }
        }
        public void SetcircuitType(int i, CircuitType value)
        {

            if ((i >= ZERO) && (i < emblist.Count))
                emblist[i].CircuitType = value;

        }
        public CircuitType GetcircuitType(int i)
        {
            CircuitType val = 0;
            if ((i >= ZERO) && (i < emblist.Count))
                val = emblist[i].CircuitType;
            return val;
        }
        /// <summary>
        /// CalPort drives both validation and application. Single ports P1 to P4 are checked
        /// against the ports used in the cal, and pair values make the circuit a four-port network.
        /// An empty list defaults to P1.
        /// </summary>
        public CalPort calPort
        {
            get
            {
                CalPort val = CalPort.P1;
                if (emblist.Count > 0)
                    val = emblist[emblist.Count - 1].CalPort;
                return val;
            }
            set
            {
                if (emblist.Count > ZERO)
                    emblist[emblist.Count - 1].CalPort = value;
            }
        }
        public void SetcalPort(int i, CalPort value)
        {

            if ((i >= ZERO) && (i < emblist.Count))
                emblist[i].CalPort = value;

        }
        public CalPort GetcalPort(int i)
        {
            CalPort val = CalPort.P1;
            if ((i >= ZERO) && (i < emblist.Count))
                val = emblist[i].CalPort;
            return val;
        }
        /// <summary>
        /// ApplyEmbedding uses Cap1 for the CAPACITANCE, INDUCTANCE, PHASE_SHIFT_LINE(_2),
        /// PARALLEL/SERIES_RESISTANCE and THREE_PORT_COPLANAR_WAVEGUIDE models.
        /// </summary>
        public double Capacitance
        {

            get
            {
                double val = 0.0;
                if (emblist.Count > 0)
                    val = emblist[emblist.Count - 1].Cap1;
                return val;
            }
            set
            {
                if (emblist.Count > ZERO)
                    emblist[emblist.Count - 1].Cap1 = value;
            }
        }

        public void SetCapacitance(int i, double value)
        {

            if ((i >= ZERO) && (i < emblist.Count))
                emblist[i].Cap1 = value;

        }
        public double GetCapacitance(int i)
        {
            double val = 0.0;
            if ((i >= ZERO) && (i < emblist.Count))
                val = emblist[i].Cap1;
            return val;
        }
        /// <summary>
        /// Ind1 feeds the CAPACITANCE, INDUCTANCE, PHASE_SHIFT_LINE(_2), DELAY_LINE,
        /// TRANSMISSION_LINE_2 and THREE_PORT_STRIPLINE models.
        /// </summary>
        public double Inductance
        {

            get
            {
                double val = 0.0;
                if (emblist.Count > 0)
                    val = emblist[emblist.Count - 1].Ind1;
                return val;
            }
            set
            {
                if (emblist.Count > ZERO)
                    emblist[emblist.Count - 1].Ind1 = value;
            }
        }
        public void SetInductance(int i, double value)
        {

            if ((i >= ZERO) && (i < emblist.Count))
                emblist[i].Ind1 = value;

        }
        public double GetInductance(int i)
        {
            double val = 0.0;
            if ((i >= ZERO) && (i < emblist.Count))
                val = emblist[i].Ind1;
            return val;
        }
        /// <summary>
        /// Resistance feeds the PARALLEL/SERIES_RESISTANCE, STRIPLINE, COPLANAR_WAVEGUIDE and
        /// THREE_PORT_SHORTCKT models.
        /// </summary>
        public double Resistance
        {

            get
            {
                double val = 0.0;
                if (emblist.Count > 0)
                    val = emblist[emblist.Count - 1].Resistance;
                return val;
            }
            set
            {
                if (emblist.Count > ZERO)
                    emblist[emblist.Count - 1].Resistance = value;
            }
        }
        public void SetResistance(int i, double value)
        {

            if ((i >= ZERO) && (i < emblist.Count))
                emblist[i].Resistance = value;

        }
        public double GetResistance(int i)
        {
            double val = 0.0;
            if ((i >= ZERO) && (i < emblist.Count))
                val = emblist[i].Resistance;
            return val;
        }
        /// <summary>
        /// LineLoss is used only for TRANSMISSION_LINE. The three-port transmission line takes the
        /// even and odd loss values instead.
        /// </summary>
        public double lineLoss
        {

            get
            {
                double val = 0.0;
                if (emblist.Count > 0)
                    val = emblist[emblist.Count - 1].LineLoss;
                return val;
            }
            set
            {
                if (emblist.Count > ZERO)
                    emblist[emblist.Count - 1].LineLoss = value;
            }
        }
        public void SetlineLoss(int i, double value)
        {

            if ((i >= ZERO) && (i < emblist.Count))
                emblist[i].LineLoss = value;

        }
        public double GetlineLoss(int i)
        {

            double val = 0.0;
            if ((i >= ZERO) && (i < emblist.Count))
                val = emblist[i].LineLoss;
            return val;
        }
        /// <summary>
        /// Length feeds LINE_LENGTH for both TRANSMISSION_LINE and THREE_PORT_TRANSMISSION_LINE.
        /// </summary>
        public double lineLength
        {

            get
            {
                double val = 0.0;
                if (emblist.Count > 0)
                    val = emblist[emblist.Count - 1].Length;
                return val;
            }
            set
            {
                if (emblist.Count > ZERO)
                    emblist[emblist.Count - 1].Length = value;
            }
        }
        public void SetlineLength(int i, double value)
        {

            if ((i >= ZERO) && (i < emblist.Count))
                emblist[i].Length = value;

        }
        public double GetlineLength(int i)
        {

            double val = 0.0;
            if ((i >= ZERO) && (i < emblist.Count))
                val = emblist[i].Length;
            return val;
        }
        /// <summary>
        /// RefFrequency feeds REF_FREQ for the same two transmission line types.
        /// </summary>
        public double refFrequency
        {

            get
            {
                double val = 0.0;
                if (emblist.Count > 0)
                    val = emblist[emblist.Count - 1].RefFrequency;
                return val;
            }
            set
            {
                if (emblist.Count > ZERO)
                    emblist[emblist.Count - 1].RefFrequency = value;
            }
        }
        public void SetrefFrequency(int i, double value)
        {

            if ((i >= ZERO) && (i < emblist.Count))
                emblist[i].RefFrequency = value;

        }
        public double GetrefFrequency(int i)
        {

            double val = 0.0;
            if ((i >= ZERO) && (i < emblist.Count))
                val = emblist[i].RefFrequency;
            return val;
        }
        /// <summary>
        /// LineImpedance is used only by TRANSMISSION_LINE. THREE_PORT_TRANSMISSION_LINE takes
        /// ImpedanceEven and ImpedanceOdd instead.
        /// </summary>
        public double lineImpedance
        {

            get
            {
                double val = 0.0;
                if (emblist.Count > 0)
                    val = emblist[emblist.Count - 1].LineImpedance;
                return val;
            }
            set
            {
                if (emblist.Count > ZERO)
                    emblist[emblist.Count - 1].LineImpedance = value;
            }
        }
        public void SetlineImpedance(int i, double value)
        {

            if ((i >= ZERO) && (i < emblist.Count))
                emblist[i].LineImpedance = value;

        }
        public double GetlineImpedance(int i)
        {

            double val = 0.0;
            if ((i >= ZERO) && (i < emblist.Count))
                val = emblist[i].LineImpedance;
            return val;
        }
        /// <summary>
        /// RelDielectric goes to REL_DIELEC for TRANSMISSION_LINE only.
        /// </summary>
        public double Dielectric
        {

            get
            {
                double val = 0.0;
                if (emblist.Count > 0)
                    val = emblist[emblist.Count - 1].RelDielectric;
                return val;
            }
            set
            {
                if (emblist.Count > ZERO)
                    emblist[emblist.Count - 1].RelDielectric = value;
            }
        }
        public void SetDielectric(int i, double value)
        {

            if ((i >= ZERO) && (i < emblist.Count))
                emblist[i].RelDielectric = value;

        }
        public double GetDielectric(int i)
        {

            double val = 0.0;
            if ((i >= ZERO) && (i < emblist.Count))
                val = emblist[i].RelDielectric;
            return val;
        }
        /// <summary>
        /// Adds an EdeCircuit to List
        /// </summary>
        /// <param name="filespec"></param>
        /// <param name="isSwapPrt"></param>
        /// <param name="embtype"></param>
        /// <param name="ckttype"></param>
        /// <param name="cport"></param>
        /// <param name="c1"></param>
        /// <param name="i1"></param>
        /// <param name="r"></param>
        /// <param name="loss"></param>
        /// <param name="len"></param>
        /// <param name="frequency"></param>
        /// <param name="impedance"></param>
        /// <param name="dielectric"></param>
        public void AddEdeCircuit(string filespec, bool isSwapPrt, EmbedType embtype, CircuitType ckttype, CalPort cport, double c1, double i1, double r, double loss,
                double len, double frequency, double impedance, double dielectric)
        {
            emblist.Add(new EdeCircuit(filespec, isSwapPrt, embtype, ckttype, cport, c1, i1, r, loss, len, frequency, impedance, dielectric));
        }
        /// <summary>
        /// Adds an EdeCircuit to List
        /// </summary>
        /// <param name="ckt"></param>
        public void AddEdeCircuit(EdeCircuitItem ckt)
        {

            // Wraps the item, such as one produced by RecallCircuits from XML, in a new
            // EdeCircuit. The list holds that new object rather than the item passed in.
            emblist.Add(new EdeCircuit(ckt));
        }
        public void AddEdeCircuit(IEdeCircuit ckt)
        {

            // Works the same way for any IEdeCircuit, for example one returned by GetBlankCircuit
            // once its fields are filled in.
            emblist.Add(new EdeCircuit(ckt));
        }
        /// <summary>
        /// Gets a blank circuit so you can add itm to list by filling in paramenters.
        /// </summary>
        /// <returns></returns>
        public IEdeCircuit GetBlankCircuit()
        {
            // The blank circuit is not added to the list. The caller fills it in and passes it to
            // AddEdeCircuit.
            return new EdeCircuit();
        }
        #endregion Setup Methods
        #region IPortNetworkParams Members
        /// <summary>
        /// Checks if the passeed port p, is among the ports used in channel calibration.
        /// </summary>
        /// <param name="calPortUsed"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        private bool isPortUsedInCal(ICalPortUsed calPortUsed, PortNumberEnum p)
        {
            // True only when the calibration's port-used indexer reports p as used.
            bool bRetVal = false;
            if (calPortUsed[p])
                bRetVal = true;
            return bRetVal;
        }
        /// <summary>
        /// Validates the ntwk calLport is valid with the calibratiopn port.
        /// Three port cal ckt can have 12,13,23,24,34 but we need 4 port ckt to be one per cal port.
        /// </summary>
        /// <param name="calPort"></param>
        /// <param name="ecPort"></param>
        /// <returns></returns>
        private bool ValidateThreePortCalWithFourPortNtwk(CalPort calPort, CalPort ecPort)
        {
            // Maps a three-port calibration to the three port pairs it covers, and accepts ecPort
            // only if it is one of them. Example: PORTS_124 allows PORTS_12, PORTS_14 and
            // PORTS_24, so a PORTS_34 circuit fails. For any calPort outside the four three-port
            // values, the defaults 12, 13 and 23 apply.
            bool bRetVal = true;
            CalPort c1 = CalPort.PORTS_12;
            CalPort c2 = CalPort.PORTS_13;
            CalPort c3 = CalPort.PORTS_23;
            switch (calPort)
            {
                case CalPort.PORTS_123:
                    c1 = CalPort.PORTS_12;
                    c2 = CalPort.PORTS_13;
                    c3 = CalPort.PORTS_23;
                    break;
                case CalPort.PORTS_124:
                    c1 = CalPort.PORTS_12;
                    c2 = CalPort.PORTS_14;
                    c3 = CalPort.PORTS_24;
                    break;
                case CalPort.PORTS_134:
                    c1 = CalPort.PORTS_13;
                    c2 = CalPort.PORTS_14;
                    c3 = CalPort.PORTS_34;
                    break;
                case CalPort.PORTS_234:
                    c1 = CalPort.PORTS_23;
                    c2 = CalPort.PORTS_24;
                    c3 = CalPort.PORTS_34;
                    break;
            }
            if ((ecPort != c2) && (ecPort != c1) && (ecPort != c3))
                bRetVal = false;

            return bRetVal;
        }

        /// <summary>
        /// Checks if the embedding /deembedding netowrk port port is valid with the calibration done on the channel.
        /// Also, the login in this funciton is for 3 port calibration.
        /// </summary>
        /// <param name="errorMsg"></param>
        /// <param name="cal"></param>
        /// <returns></returns>
        private bool CheckIfValidThreePort(ref string errorMsg, ICommonRFCalParams cal)
        {
            bool isValid = true;
            int i = 0;
           
            bool bFourPortNotValid = false;
            foreach (EdeCircuit ec in emblist)
            {
                // Pair-port circuits count as four-port networks here and must fall within the
                // three-port set. When they pass, they skip the single-port check below.
                if (GetDutType(ec.CalPort) == DUTType.DUT_FOUR_PORT)
                {
                    if (!ValidateThreePortCalWithFourPortNtwk(cal.PortSelection, ec.CalPort))
                    {
                        isValid = false;
                        bFourPortNotValid = true;
                        break;
                    }

                    isValid = true;
                    i++;
                    continue;
                }
                // For a single-port circuit, the CalPort value is cast to PortNumberEnum by its
                // numeric value and must be a port used in the cal. The loop stops at the first
                // failure, leaving i at that circuit's index for the message.
                if (!isPortUsedInCal(cal.IsPortUsedInCal, (PortNumberEnum)ec.CalPort))
                {
                    isValid = false;
                    break;
                }
                

                i++;
            }

            // A four-port failure gets its own message. Otherwise the failing circuit's CalPort
            // names the port, and a value outside P1 to P4 leaves the port name empty.
            if (!isValid)
            {
                string sCalPort = "";
                if (bFourPortNotValid)
                {
                    errorMsg = "Four port ntwks port must match at least two port done in three port calibration.";
                }
                else
                {
                    switch (emblist[i].CalPort)
                    {
                        case CalPort.P1:
                            sCalPort = "Port 1";
                            break;
                        case CalPort.P2:
                            sCalPort = "Port 2";
                            break;
                        case CalPort.P3:
                            sCalPort = "Port 3";
                            break;
                        case CalPort.P4:
                            sCalPort = "Port 4";
                            break;

                    }
                    errorMsg = sCalPort + " network(s) is not valid with current port done in cal. Port of ckt must match that done in calibration.";
                }
            }
            return isValid;
        }

        private DUTType GetDutType(CalPort p)
        {
            // Classifies a CalPort: P1 to P4 are one-port, each pair from PORTS_12 to PORTS_34 is
            // four-port, and any other value, such as a three-port selection, falls back to
            // one-port.
            DUTType retVal = DUTType.DUT_ONE_PORT;
            switch (p)
            {
                case CalPort.P1:
                case CalPort.P2:
                case CalPort.P3:
                case CalPort.P4:
                    retVal = DUTType.DUT_ONE_PORT;
                    break;

                case CalPort.PORTS_12:
                case CalPort.PORTS_13:
                case CalPort.PORTS_14:
                case CalPort.PORTS_23:
                case CalPort.PORTS_24:
                case CalPort.PORTS_34:
                    retVal = DUTType.DUT_FOUR_PORT;
                    break;

            }
            return retVal;
        }

        /// <summary>
        /// Checks if the emebdding /deembedding network port is valid with the calibration done on the channel.
        /// Also, this must be for calibration with at least two ports
        /// </summary>
        /// <param name="errorMsg"></param>
        /// <param name="cal"></param>
        /// <returns></returns>
        private bool CheckIfValidTwoPortNtwks(ref string errorMsg, ICommonRFCalParams cal)
        {
            // Used for two-port style cals. No pair-port circuit is accepted, and each single-port
            // circuit must use a port the cal used. The loop stops at the first failing circuit.
            // Example: with circuits at P1 and P3 and port 3 not used in the cal, i ends at 1 and
            // the message names Port 3.
            bool isValid = true;
            int i = 0;
          
            bool bFourPortNotValid = false;
            
            // The count is read once before the loop, which does not change the list.
            int embListCount = emblist.Count;
            for (int j = 0; j < embListCount; j++)
            {
                EdeCircuit ec = emblist[j];
                if (GetDutType(ec.CalPort) == DUTType.DUT_FOUR_PORT)
                {
                    isValid = false;
                    bFourPortNotValid = true;
                    break;
                }

                if (!isPortUsedInCal(cal.IsPortUsedInCal, (PortNumberEnum)ec.CalPort))
                {
                    
                    isValid = false;
                    break;
                
                }
                i++;
            }

            if (!isValid)
            {
                string sCalPort = "";
                if (bFourPortNotValid)
                    errorMsg = "Four port ntwks not allow with current calibration.";
                else
                {
                    switch (emblist[i].CalPort)
                    {
                        case CalPort.P1:
                            sCalPort = "Port 1";
                            break;
                        case CalPort.P2:
                            sCalPort = "Port 2";
                            break;
                        case CalPort.P3:
                            sCalPort = "Port 3";
                            break;
                        case CalPort.P4:
                            sCalPort = "Port 4";
                             break;

                    }
                    errorMsg = sCalPort + " network(s) is not valid with current port done in cal. Port of ckt must match that done in calibration.";
                }

            }
            return isValid;
        }

        /// <summary>
        /// Checks validity of user cal and port.
        /// </summary>
        /// <param name="errorMsg"></param>
        /// <returns></returns>
        private bool CheckIfValidPortAndCaltype(ref string errorMsg)
        {
            // Validation has two stages. CheckIfValidCaltype first screens the type reported by
            // TRCommonRFCalAccess, then the existing cal's own CalType chooses the port check.
            // Types not listed in the second switch, such as ONE_PORT, and the power-swept types
            // listed there leave isValid true without any port check.
            bool isValid = false;
            if (CheckIfValidCaltype())
            {

                ICommonRFCalParams cal = ChannelComponents.TrCalibrator.ExistingCal;
                isValid = true;
                CalPort calPort = cal.PortSelection;

                switch(cal.CalType)
                {
                    case CalType.ONE_PORT_POW_SWEPT:
                    case CalType.TWO_PORT_POW_SWEPT:
                        break;
                    case CalType.TWO_PORT:
                        isValid = CheckIfValidTwoPortNtwks(ref errorMsg, cal);
                        break;
                    case CalType.TWO_SUB_TWO_PORT:
                    case CalType.TWO_SUB_TWO_PORT_POW_SWEPT:
                        isValid = CheckIfValidTwoPortNtwks(ref errorMsg, cal);
                        break;
                    case CalType.THREE_PORT:
                        isValid = CheckIfValidThreePort(ref errorMsg, cal);
                        break;
                     case CalType.POWER:
                        isValid = true;
                        break;

                }

            }
            else
            {
                // This branch writes the message for an unsupported cal type. For a port failure,
                // the checker methods write it instead.
                errorMsg = "Invalid Calibration type.";
            }
                return isValid;
            
        }
        /// <summary>
        /// Checks if the calibraiton type is valid
        /// </summary>
        /// <returns></returns>
        private bool CheckIfValidCaltype()
        {
            // ONE_PORT, TWO_PORT, THREE_PORT and POWER are accepted outright. The two-sub-two-port
            // types pass only when at least one of the CAL_ONE and CAL_TWO subsets is a FULL
            // two-port cal. Every other value, including ONE_PORT_POW_SWEPT and
            // TWO_PORT_POW_SWEPT, is rejected.
            CalType ct = ChannelComponents.TRCommonRFCalAccess.CalType;
            bool isValid = false;

            switch (ct)
            {
                case CalType.ONE_PORT:
                case CalType.TWO_PORT:
                    isValid = true;
                    break;
                case CalType.TWO_SUB_TWO_PORT:
                case CalType.TWO_SUB_TWO_PORT_POW_SWEPT:
                    {
                        
                        if ((ChannelComponents.TrCalibrator.ExistingCal.TwoPortSubSets[CalNum.CAL_ONE].CalType == TwoPortCalType.FULL)
                        || (ChannelComponents.TrCalibrator.ExistingCal.TwoPortSubSets[CalNum.CAL_TWO].CalType == TwoPortCalType.FULL))
                        {
                            isValid = true;
                        }

                    }
                    break;
                case CalType.THREE_PORT:
                case CalType.POWER:
                    isValid = true;
                    break;
                default:
                    isValid = false;
                    break;
            }
            return isValid;
        }
        #endregion // IPortNetworkParams Members
      
        #region IPostProcessing Members
        /// <summary>
        /// Embed /deembed on /off.
        /// </summary>
        public override bool IsOn
        {
            get
            {
                return isOn;
            }
            set
            {
                // Setting the current value again does nothing: no validation, no coefficient
                // change and no event.
                if (value != isOn)
                {
                    bool bSucess = true;
                    if (value)
                    {
                        // Turning on requires an applied calibration and valid circuits. On either
                        // failure, listeners are first told the state is false, then a NOT_ALLOWED
                        // VNAArgumentException is thrown and isOn stays false.
                        if (!ChannelComponents.TrCalibrator.CalStatus)
                        {
                            bSucess = false;
                            if (null!= sl)
                            {
                                sl(this, new OneParamEventArg<bool>(false));
                            }
                            throw new ObneTec.VNAException.VNAArgumentException(ObneTec.VNAException.ExceptionEnum.VN_ARGUMENT_EXCEPTION_ENUM_GENERIC_ERROR_NOT_ALLOWED, "Calibration Not Applied.", "Not Allowed.");
                        }
                        string sErrorMsg = "";
                        if (!CheckIfValidPortAndCaltype(ref sErrorMsg))
                        {
                            bSucess = false;
                            if (null != sl)
                            {
                                sl(this, new OneParamEventArg<bool>(false));
                            }
                            throw new ObneTec.VNAException.VNAArgumentException(ObneTec.VNAException.ExceptionEnum.VN_ARGUMENT_EXCEPTION_ENUM_GENERIC_ERROR_NOT_ALLOWED, sErrorMsg, "Not Allowed.");
                        }
                    }
                    else
                    {
                        // Always clean resource when turning this off.
                        if (null!= FourPortDUTMatrix)
                        {
                            // Each IS4PData entry gets CleanAndClear before the map is emptied.
                            // The map object itself is kept.
                            foreach(KeyValuePair<TransmissionPort, IS4PData> kvp in fourPortDutMatrix)
                            {
                                kvp.Value.CleanAndClear();
                            }
                            fourPortDutMatrix.Clear();
                        }

                        // Listeners hear false as soon as turning off begins, before the
                        // coefficients are restored.
                        if (null != sl)
                        {
                            sl(this, new OneParamEventArg<bool>(false));
                        }

                    }
                    if (bSucess)
                    {
                        // isOn is assigned before the coefficients are updated. If
                        // UpdateEmbeddingWithoutValidation throws, the flag keeps the new value,
                        // the exception is rethrown, and the finally block still raises the event
                        // with that value.
                        isOn = value;
                        try
                        {
                            // The setter has already validated when turning on, so this uses the
                            // update that skips validation.
                            UpdateEmbeddingWithoutValidation(IsOn);
                        }
                        catch (Exception)
                        {
      
                            throw;
                        }
                        finally
                       {
                            if (null != sl)
                            {
                                sl(this, new OneParamEventArg<bool>(isOn));
                            }
                       }
                       


                    }
                }
            }
        }
        #endregion IPostProcessing Methods
        #region Member Variables
        private IRFCalCoefficientCollection savedCoefCol;
        /// <summary>
        /// Snapshot of the channel's coefficient collection, taken just before embedding is applied
        /// and copied back when turning off. Setting it directly changes what a later turn-off
        /// restores.
        /// </summary>
        public IRFCalCoefficientCollection SavedCoefCol
        {
            get
            {
                return savedCoefCol;
            }
            set
            {
                savedCoefCol = value;
            }
        }
        /// <summary>
        /// True only while ResetCalibration is recalling the temp cal. SaveNewCal checks it.
        /// </summary>
        private bool ignorethis=false;
        /// <summary>
        /// True means the next CheckForTempCal must rewrite the temp cal file. It starts true, and
        /// DefaultSetup and SaveNewCal set it again.
        /// </summary>
        public bool calfileinvalid = true;
        private IRFCalCoefficientCollection CoeffCol
        {
            get
            {
                return this.ChannelComponents.TrCalibrator.CoefficientsCollection;
            }
        }

        /// <summary>
        /// These class-level S4P maps are serialized, defaulted and cloned. ApplyEmbedding,
        /// however, reads each circuit's own IsS4PTermsIgnore and S4PPortsAssignment maps.
        /// s4pTransmissionTermSetTo is the class-level value that ApplyEmbedding does use.
        /// </summary>
        private IDictionary<SparamSXPEnum, bool> isS4PTermsIgnored;
        private IDictionary<PortNumberEnum, PortNumberEnum> s4pPortAssignment;
        private ushort s4pTransmissionTermSetTo=1;
        #endregion 
        #region Public Methods
        /// <summary>
        /// Updates Embedding/Deembedding. If not isON it restores the saved cal.
        /// </summary>
        /// <param name="isON"></param>
        public void UpdateEmbedding(bool isON)
        {
            try
            {
                // This runs for any list, including an empty one. With no circuits, turning on
                // still takes a snapshot, and ApplyEmbedding then applies nothing.
                if (emblist.Count >= ZERO)
                {
                        if (isON == true)
                        {
                            try
                            {
                                string sErrorMsg = "";
                                // A validation failure turns the feature off through the IsOn
                                // setter, which restores the snapshot if the feature was on, and
                                // then throws NOT_ALLOWED.
                                if (!CheckIfValidPortAndCaltype(ref sErrorMsg))
                                {
                                    IsOn = false;
                                    throw new ObneTec.VNAException.VNAArgumentException(ObneTec.VNAException.ExceptionEnum.VN_ARGUMENT_EXCEPTION_ENUM_GENERIC_ERROR_NOT_ALLOWED, "Turning embedding/deembedding off.  One or more circuit(s) added is invalid with current calibration.", "Not Allowed.");
                                }
                                else
                                {
                                    // A new snapshot is created for the channel and filled from
                                    // the live collection before ApplyEmbedding runs, so that
                                    // turning off returns to the coefficients as they were at this
                                    // point.
                                    savedCoefCol = new RFCalCoefficientCollection(ChannelComponents.ChanNum);
                                    RFCalCoefficientCollection.CopyRFCalCollection(savedCoefCol, this.ChannelComponents.TrCalibrator.CoefficientsCollection);
                                    ApplyEmbedding();
                                }
                            }
                            catch (ObneTec.VNAException.VNAArgumentException ex)
                            {
                                throw ex;
                            }
                          }
                        else
                        {
                           
                            // Turning off with no snapshot, for example after deserializing an off
                            // state, leaves the calibration untouched.
                            if (savedCoefCol != null)
                            {
                                // The snapshot is copied into the live collection, and
                                // restoreCalCoef then pushes the same values into the calibration
                                // module.
                                RFCalCoefficientCollection.CopyRFCalCollection(this.ChannelComponents.TrCalibrator.CoefficientsCollection, savedCoefCol);
                                restoreCalCoef(savedCoefCol);
                            }
                        }
                }
            }
            catch (ObneTec.VNAException.VNAArgumentException ex)
            {

                throw ex;
            }
            catch (Exception exc)
            {
                // Any other exception is written to the event log and rethrown. A
                // VNAArgumentException passes through without being logged.
                MtELWrapper.WriteErrorToEventLog("Exception caught in UpdateEmbedding.", exc);
                throw exc;
            }
        }
        /// <summary>
        /// Called from the IsOn property. Applies or removes embedding/deembedding
        /// without validating the ports against the cal.
        /// </summary>
        /// <param name="isON"></param>
        void UpdateEmbeddingWithoutValidation(bool isON)
        {
            // Does the same work as UpdateEmbedding, without the port check and without the
            // logging wrapper. Only the IsOn setter calls it.
            if (emblist.Count >= ZERO)
            {
                if (isON == true)
                {
                    savedCoefCol = new RFCalCoefficientCollection(ChannelComponents.ChanNum);
                    RFCalCoefficientCollection.CopyRFCalCollection(savedCoefCol, this.ChannelComponents.TrCalibrator.CoefficientsCollection);
                    ApplyEmbedding();
                }
                else
                {
                    if (savedCoefCol != null)
                    {
                        RFCalCoefficientCollection.CopyRFCalCollection(this.ChannelComponents.TrCalibrator.CoefficientsCollection, savedCoefCol);
                        restoreCalCoef(savedCoefCol);
                    }
                }
            }
        }

        /// <summary>
        /// Restoes the cal for a cal.
        /// </summary>
        /// <param name="Col"></param>
        private void restoreCalCoef(IRFCalCoefficientCollection Col)
        {



            // Loads the frequency list first, then copies the terms in by name from the
            // collection. The first twelve are always loaded, 13 to 24 need Count >= 24, and 25 to
            // 40 need Count exactly 40. Example: Count 24 loads 24 terms, Count 30 also loads 24,
            // and Count 40 loads all 40.
            this.ChannelComponents.BaseCalModule.DataIn("FREQ", Col.FrequencyList.ToArray());
            this.ChannelComponents.BaseCalModule.copyTermIn("OC1", ErrorTerms.CoeffOne, Col);
            this.ChannelComponents.BaseCalModule.copyTermIn("OC2", ErrorTerms.CoeffTwo, Col);
            this.ChannelComponents.BaseCalModule.copyTermIn("OC3", ErrorTerms.CoeffThree, Col);
            this.ChannelComponents.BaseCalModule.copyTermIn("OC4", ErrorTerms.CoeffFour, Col);
            this.ChannelComponents.BaseCalModule.copyTermIn("OC5", ErrorTerms.CoeffFive, Col);
            this.ChannelComponents.BaseCalModule.copyTermIn("OC6", ErrorTerms.CoeffSix, Col);
            this.ChannelComponents.BaseCalModule.copyTermIn("OC7", ErrorTerms.CoeffSeven, Col);
            this.ChannelComponents.BaseCalModule.copyTermIn("OC8", ErrorTerms.CoeffEight, Col);
            this.ChannelComponents.BaseCalModule.copyTermIn("OC9", ErrorTerms.CoeffNine, Col);
            this.ChannelComponents.BaseCalModule.copyTermIn("OC10", ErrorTerms.CoeffTen, Col);
            this.ChannelComponents.BaseCalModule.copyTermIn("OC11", ErrorTerms.CoeffEleven, Col);
            this.ChannelComponents.BaseCalModule.copyTermIn("OC12", ErrorTerms.CoeffTwelve, Col);
            if (Col.Count >= 24)
            {
                this.ChannelComponents.BaseCalModule.copyTermIn("OC13", ErrorTerms.CoeffThirteen, Col);
                this.ChannelComponents.BaseCalModule.copyTermIn("OC14", ErrorTerms.CoeffFourteen, Col);
                this.ChannelComponents.BaseCalModule.copyTermIn("OC15", ErrorTerms.CoeffFifteen, Col);
                this.ChannelComponents.BaseCalModule.copyTermIn("OC16", ErrorTerms.CoeffSixteen, Col);
                this.ChannelComponents.BaseCalModule.copyTermIn("OC17", ErrorTerms.CoeffSeventeen, Col);
                this.ChannelComponents.BaseCalModule.copyTermIn("OC18", ErrorTerms.CoeffEighteen, Col);
                this.ChannelComponents.BaseCalModule.copyTermIn("OC19", ErrorTerms.CoeffNineteen, Col);
                this.ChannelComponents.BaseCalModule.copyTermIn("OC20", ErrorTerms.CoeffTwenty, Col);
                this.ChannelComponents.BaseCalModule.copyTermIn("OC21", ErrorTerms.CoeffTwentyOne, Col);
                this.ChannelComponents.BaseCalModule.copyTermIn("OC22", ErrorTerms.CoeffTwentyTwo, Col);
                this.ChannelComponents.BaseCalModule.copyTermIn("OC23", ErrorTerms.CoeffTwentyThree, Col);
                this.ChannelComponents.BaseCalModule.copyTermIn("OC24", ErrorTerms.CoeffTwentyFour, Col);
            }
            if (Col.Count == 40)
            {
                this.ChannelComponents.BaseCalModule.copyTermIn("OC25", ErrorTerms.CoeffTwentyFive, Col);
                this.ChannelComponents.BaseCalModule.copyTermIn("OC26", ErrorTerms.CoeffTwentySix, Col);
                this.ChannelComponents.BaseCalModule.copyTermIn("OC27", ErrorTerms.CoeffTwentySeven, Col);
                this.ChannelComponents.BaseCalModule.copyTermIn("OC28", ErrorTerms.CoeffTwentyEight, Col);
                this.ChannelComponents.BaseCalModule.copyTermIn("OC29", ErrorTerms.CoeffTwentyNine, Col);
                this.ChannelComponents.BaseCalModule.copyTermIn("OC30", ErrorTerms.CoeffThirty, Col);
                this.ChannelComponents.BaseCalModule.copyTermIn("OC31", ErrorTerms.CoeffThirtyOne, Col);
                this.ChannelComponents.BaseCalModule.copyTermIn("OC32", ErrorTerms.CoeffThirtyTwo, Col);
                this.ChannelComponents.BaseCalModule.copyTermIn("OC33", ErrorTerms.CoeffThirtyThree, Col);
                this.ChannelComponents.BaseCalModule.copyTermIn("OC34", ErrorTerms.CoeffThirtyFour, Col);
                this.ChannelComponents.BaseCalModule.copyTermIn("OC35", ErrorTerms.CoeffThirtyFive, Col);
                this.ChannelComponents.BaseCalModule.copyTermIn("OC36", ErrorTerms.CoeffThirtySix, Col);
                this.ChannelComponents.BaseCalModule.copyTermIn("OC37", ErrorTerms.CoeffThirtySeven, Col);
                this.ChannelComponents.BaseCalModule.copyTermIn("OC38", ErrorTerms.CoeffThirtyEight, Col);
                this.ChannelComponents.BaseCalModule.copyTermIn("OC39", ErrorTerms.CoeffThirtyNine, Col);
                this.ChannelComponents.BaseCalModule.copyTermIn("OC40", ErrorTerms.CoeffForty, Col);
            }


        }
        /// <summary>
        /// Resets the Calibration
        /// </summary>
        public void ResetCalibration()
        {
            // While ignorethis is true, SaveNewCal leaves calfileinvalid unchanged, so recalling
            // the temp cal does not mark it as needing a fresh save. If the file does not exist,
            // nothing is recalled.
            ignorethis = true; // This is to ensure that the tepm cal flag is not calle after the temp cal file is loaded.
            string temp_spec = TempSpec();
            if (System.IO.File.Exists(temp_spec))
            {
                ChannelComponents.TrCalibrator.RecallCal(temp_spec);
            }
            ignorethis = false;
        }
        /// <summary>
        /// Returns temp cal spec.
        /// </summary>
        /// <returns></returns>
        public string TempSpec()
        {

            // The path is the TEMP folder string joined directly, with no separator added, to
            // "temp", the channel number and ".cal". For example, channel 3 gives the folder
            // string followed by "temp3.cal".
            string doc_folder = Utlities.getPath(Utlities.PATHCONSTANTS.TEMP);
            string temp_spec = doc_folder + @"temp" + ChannelComponents.ChanNum.ToString() + @".cal";
            return temp_spec;
        }
        #endregion Public Methods
        /// <summary>
        /// Applies embedding /deembedding to the calibration.
        /// </summary>
        public void ApplyEmbedding()
        {
            // restoreCal becomes true once the list has at least one circuit, and the calibrator
            // is then serialized after the loop. With an empty list, nothing is serialized.
            bool restoreCal = false;

            // Both data variables are reset to null after each use. A circuit whose type matches
            // no case therefore leaves both null and contributes nothing.
            MTS2PData s2pData = null;
            MTS4PData s4pData = null;

     
            CalCircuitFactory ccf = null;
            CalCircuitModel ckt = null;

            foreach (EdeCircuit oneckt in emblist)
            {

                restoreCal = true;
                switch (oneckt.CircuitType)
                {

                    case CircuitType.S2P_FILE:
                        try
                        {
                            // For file-based circuits, a load or swap failure is rethrown as an
                            // INVALID_FILE VNAArgumentException carrying the original message,
                            // which ends the loop. Circuits applied before the failure stay
                            // applied.
                            s2pData = new MTS2PData(oneckt.S2PFileSpec);
                            if (oneckt.IsSwapPort == true)
                                s2pData.SwapS2PData();

                        }
                        catch (Exception exc)
                        {

                            throw new ObneTec.VNAException.VNAArgumentException(ObneTec.VNAException.ExceptionEnum.VN_ARGUMENT_EXCEPTION_ENUM_GENERIC_ERROR_INVALID_FILE,exc.Message,"InvalidFile");
                        }
                        break;
                    case CircuitType.S4P_FILE:
                        try
                        {
                            // First the circuit's own ignore map and the class-level transmission
                            // value set the terms, then the circuit's port map reassigns the
                            // ports.
                            s4pData = new MTS4PData(oneckt.S4PFileSpec);
                            s4pData.SetTermsTo(oneckt.IsS4PTermsIgnore, s4pTransmissionTermSetTo);
                            s4pData.ReassignPorts(oneckt.S4PPortsAssignment);
                        }
                        catch (Exception exc)
                        {

                            throw new ObneTec.VNAException.VNAArgumentException(ObneTec.VNAException.ExceptionEnum.VN_ARGUMENT_EXCEPTION_ENUM_GENERIC_ERROR_INVALID_FILE, exc.Message, "InvalidFile");
                        }
                             
                        break;
                    case CircuitType.CAPACITANCE:
                    case CircuitType.INDUCTANCE:
                    case CircuitType.PHASE_SHIFT_LINE:
                    case CircuitType.PHASE_SHIFT_LINE_2:
                    case CircuitType.DELAY_LINE:
                    case CircuitType.TRANSMISSION_LINE:
                    case CircuitType.TRANSMISSION_LINE_2:
                    case CircuitType.PARALLEL_RESISTANCE:
                    case CircuitType.SERIES_RESISTANCE:
                    case CircuitType.COPLANAR_WAVEGUIDE:
                    case CircuitType.STRIPLINE:
                    case CircuitType.THRU_LINE:
                    case CircuitType.REFLECT_LINE:

                        // Model circuits are generated over the channel's non-interpolative
                        // coefficient frequency list. The calibrator's reference impedance is set
                        // before the type-specific parameters, and createCircuit runs once all
                        // parameters are set.
                        s2pData = new MTS2PData(ChannelComponents.RFCalNonInterpolativeCoefficientsTable.FrequencyList);

                        ccf = new CalCircuitFactory();

                        ckt = ccf.orderCircuit(oneckt.CircuitType, s2pData);
                        ckt.SetParameter(CircuitParam.REF_IMP, ChannelComponents.TrCalibrator.RefImpedance);
                        // Types with no case here, THRU_LINE and REFLECT_LINE, receive only the
                        // reference impedance.
                        switch (oneckt.CircuitType)
                        {
                            case CircuitType.TRANSMISSION_LINE:
                                ckt.SetParameter(CircuitParam.LINE_LENGTH, oneckt.Length);
                                ckt.SetParameter(CircuitParam.LINE_LOSS,oneckt.LineLoss);
                                ckt.SetParameter(CircuitParam.REF_FREQ,oneckt.RefFrequency);
                                ckt.SetParameter(CircuitParam.LINE_IMP, oneckt.LineImpedance);
                                ckt.SetParameter(CircuitParam.REL_DIELEC, oneckt.RelDielectric);
                                break;
                            case CircuitType.CAPACITANCE:
                            case CircuitType.INDUCTANCE:
                            case CircuitType.PHASE_SHIFT_LINE:
                            case CircuitType.PHASE_SHIFT_LINE_2:
                                ckt.SetParameter(CircuitParam.CAP, oneckt.Cap1);
                                ckt.SetParameter(CircuitParam.IND, oneckt.Ind1);
                                break;
                            case CircuitType.PARALLEL_RESISTANCE:
                            case CircuitType.SERIES_RESISTANCE:
                                ckt.SetParameter(CircuitParam.RES, oneckt.Resistance);
                                ckt.SetParameter(CircuitParam.CAP, oneckt.Cap1);
                                break;
                            case CircuitType.DELAY_LINE:
                            case CircuitType.TRANSMISSION_LINE_2:
                                ckt.SetParameter(CircuitParam.IND, oneckt.Ind1);
                                break;
                            case CircuitType.STRIPLINE:
                            case CircuitType.COPLANAR_WAVEGUIDE:
                                ckt.SetParameter(CircuitParam.RES, oneckt.Resistance);
                                break;
                        }
                        ckt.createCircuit();
                        break;
                    case CircuitType.THREE_PORT_TRANSMISSION_LINE:
                    case CircuitType.THREE_PORT_COPLANAR_WAVEGUIDE:
                    case CircuitType.THREE_PORT_STRIPLINE:
                    case CircuitType.THREE_PORT_SHORTCKT:
                        // Three-port models produce four-port data and also receive the circuit's
                        // CalPort. Their even and odd line values take the place of the
                        // single-mode ones.
                        s4pData = new MTS4PData(ChannelComponents.RFCalNonInterpolativeCoefficientsTable.FrequencyList);

                        ccf = new CalCircuitFactory();

                        ckt = ccf.orderCircuit(oneckt.CircuitType, s4pData, oneckt.CalPort);
                        ckt.SetParameter(CircuitParam.REF_IMP, ChannelComponents.TrCalibrator.RefImpedance);
                        switch (oneckt.CircuitType)
                        {
                            case CircuitType.THREE_PORT_TRANSMISSION_LINE:
                                ckt.SetParameter(CircuitParam.LINE_LENGTH, oneckt.Length);
                                ckt.SetParameter(CircuitParam.LINE_LOSS, oneckt.LossEven);
                                ckt.SetParameter(CircuitParam.REF_FREQ, oneckt.RefFrequency);
                                ckt.SetParameter(CircuitParam.LINE_IMP, oneckt.ImpedanceEven);
                                ckt.SetParameter(CircuitParam.REL_DIELEC, oneckt.RelDieletricEven);
                                ckt.SetParameter(CircuitParam.LOSS_ODD, oneckt.LossOdd);
                                ckt.SetParameter(CircuitParam.IMP_ODD, oneckt.ImpedanceOdd);
                                ckt.SetParameter(CircuitParam.REL_DIELEC_ODD, oneckt.RelDieletricOdd);
                                break;
                            case CircuitType.THREE_PORT_SHORTCKT:
                                ckt.SetParameter(CircuitParam.RES, oneckt.Resistance);
                                break;
                            case CircuitType.THREE_PORT_COPLANAR_WAVEGUIDE:
                                ckt.SetParameter(CircuitParam.CAP, oneckt.Cap1);
                                break;
                            case CircuitType.THREE_PORT_STRIPLINE:
                                ckt.SetParameter(CircuitParam.IND, oneckt.Ind1);
                                break;
                        }
                        ckt.createCircuit();


                        break;

                }

                // Whatever data the circuit produced is applied using the circuit's EmbedType, the
                // cal type from TRCommonRFCalAccess, and the circuit's CalPort. Circuits are
                // applied one after another in list order.
                if (null != s2pData)
                {
                    ChannelComponents.BaseCalModule.PerformEmbedDeembed(oneckt.EmbedType, ChannelComponents.TRCommonRFCalAccess.CalType, oneckt.CalPort, s2pData);
                    s2pData = null;
                }
                if (null != s4pData)
                {
                    ChannelComponents.BaseCalModule.PerformEmbedDeembed(oneckt.EmbedType, ChannelComponents.TRCommonRFCalAccess.CalType, oneckt.CalPort, s4pData);
                    s4pData = null;
                }


            }
            //when previous loop complete, reserialize cal
            if (restoreCal)
            {
                ((RFCalibrator)ChannelComponents.TrCalibrator).SerializeRFCal();
            }

        }
        /// <summary>
        /// Saves true flag if new calibration is done, so that this calfile can be re-saved.
        /// </summary>
        public void SaveNewCal()
        {

            // Has no effect while ResetCalibration is recalling the temp cal.
            if (ignorethis == false)
                calfileinvalid = true;

        }
        /// <summary>
        /// Saves the temp cal if the file is missing or the cal changed.
        /// </summary>
        public void CheckForTempCal()
        {
            // The file is written when it is missing or when calfileinvalid is set. The flag is
            // cleared before SaveCal runs, so a failing save leaves it cleared.
            string tempspec = TempSpec();
            if (!System.IO.File.Exists(tempspec) || calfileinvalid == true)
            {
                calfileinvalid = false;
                ChannelComponents.TrCalibrator.SaveCal(tempspec);
            }

        }
        /// <summary>
        /// Saves chip list to file.
        /// </summary>
        /// <param name="path"></param>
        public void SaveCircuits(string path)
        {

            // Each circuit from EmbedList is converted to an EdeCircuitItem and written with
            // XmlSerializer. StreamWriter overwrites any existing file at the path.
            EdeCircuitList eclist = new EdeCircuitList();
            EdeCircuitItem ec;

            foreach (EdeCircuit ei in this.EmbedList)
            {
                ec = new EdeCircuitItem(ei);
                eclist.AddItem(ec);
            }

            System.Xml.Serialization.XmlSerializer x =
            new System.Xml.Serialization.XmlSerializer(typeof(EdeCircuitList));

            System.IO.TextWriter writer = new System.IO.StreamWriter(path);
            x.Serialize(writer, eclist);
            writer.Close();

        }
        /// <summary>
        /// Restores chip list from file and colllection is cleared and if POST is On ,
        /// it will restore it  to new list , so that new embeddign/ deembedding is applied .
        /// </summary>
        /// <param name="path"></param>
        public void RecallCircuits(string path)
        {

            try
            {
                EdeCircuitList ecList;

                System.Xml.Serialization.XmlSerializer x =
                new System.Xml.Serialization.XmlSerializer(typeof(EdeCircuitList));


                // The reader prohibits DTDs and has no XmlResolver, so the file cannot pull in
                // external entities or documents.
                System.IO.TextReader reader = new System.IO.StreamReader(path);
                System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
                settings.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(reader, settings);
                ecList = (EdeCircuitList)x.Deserialize(xmlReader);
                xmlReader.Close();
                reader.Close();

                // The list is cleared only after parsing succeeds, so a file that fails to parse
                // leaves the current circuits in place.
                ClearList();
                System.Collections.ArrayList list = new System.Collections.ArrayList(ecList.EdeCircuits);
                int i = 0;
                foreach (EdeCircuitItem eci in list)
                {
                    // i is incremented before the check, so items 1 to 50 are added and the 51st
                    // ends the loop. Example: a file with 60 circuits loads the first 50.
                    i++;
                    if (i > 50)
                        break;

                    AddEdeCircuit(eci);

                }
                // When the feature is already on, the effect is rebuilt from the snapshot, as in
                // the EmbedList setter, and the following IsOn = true changes nothing. When it is
                // off, IsOn = true validates the new circuits and turns the feature on, or throws.
                if (IsOn)
                {
                    UpdateEmbedding(false);
                    UpdateEmbedding(true);
                }
                IsOn = true;
            }
            catch (Exception exc)
            {

                throw exc;
            }

        }
        /// <summary>
        /// Does nothing. This class takes effect through the coefficient changes made in
        /// ApplyEmbedding and restoreCalCoef.
        /// </summary>
        public override void PerformProcessing()
        {

        }





        #region Depreciated API functions

        /// <summary>
        /// ApplyEmbedding reads the even and odd values only for THREE_PORT_TRANSMISSION_LINE.
        /// These properties follow the last-item rule, and the private indexed helpers are reached
        /// through the OddEvenType dispatch methods further down.
        /// </summary>
        public double DielectricEven
        {

            get
            {
                double val = 0.0;
                if (emblist.Count > 0)
                    val = emblist[emblist.Count - 1].RelDieletricEven;
                return val;
            }
            set
            {
                if (emblist.Count > ZERO)
                    emblist[emblist.Count - 1].RelDieletricEven = value;
            }
        }
        private void SetDielectricEven(int i, double value)
        {

            if ((i >= ZERO) && (i < emblist.Count))
                emblist[i].RelDieletricEven = value;

        }
        private double GetDielectricEven(int i)
        {
            double val = 0.0;
            if ((i >= ZERO) && (i < emblist.Count))
                val = emblist[i].RelDieletricEven;
            return val;
        }
        public double DielectricOdd
        {

            get
            {
                double val = 0.0;
                if (emblist.Count > 0)
                    val = emblist[emblist.Count - 1].RelDieletricOdd;
                return val;
            }
            set
            {
                if (emblist.Count > ZERO)
                    emblist[emblist.Count - 1].RelDieletricOdd = value;
            }
        }
        private void SetDielectricOdd(int i, double value)
        {

            if ((i >= ZERO) && (i < emblist.Count))
                emblist[i].RelDieletricOdd = value;

        }
        private double GetDielectricOdd(int i)
        {
            double val = 0.0;
            if ((i >= ZERO) && (i < emblist.Count))
                val = emblist[i].RelDieletricOdd;
            return val;
        }
        public double LineLossOdd
        {

            get
            {
                double val = 0.0;
                if (emblist.Count > 0)
                    val = emblist[emblist.Count - 1].LossOdd;
                return val;
            }
            set
            {
                if (emblist.Count > ZERO)
                    emblist[emblist.Count - 1].LossOdd = value;
            }
        }
        private void SetLineLossOdd(int i, double value)
        {

            if ((i >= ZERO) && (i < emblist.Count))
                emblist[i].LossOdd = value;

        }
        private double GetLineLossOdd(int i)
        {

            double val = 0.0;
            if ((i >= ZERO) && (i < emblist.Count))
                val = emblist[i].LossOdd;
            return val;
        }
        public double LineLossEven
        {

            get
            {
                double val = 0.0;
                if (emblist.Count > 0)
                    val = emblist[emblist.Count - 1].LossEven;
                return val;
            }
            set
            {
                if (emblist.Count > ZERO)
                    emblist[emblist.Count - 1].LossEven = value;
            }
        }
        private void SetLineLossEven(int i, double value)
        {

            if ((i >= ZERO) && (i < emblist.Count))
                emblist[i].LossEven = value;

        }
        private double GetLineLossEven(int i)
        {

            double val = 0.0;
            if ((i >= ZERO) && (i < emblist.Count))
                val = emblist[i].LossEven;
            return val;
        }
        public double ImpedanceEven
        {

            get
            {
                double val = 0.0;
                if (emblist.Count > 0)
                    val = emblist[emblist.Count - 1].ImpedanceEven;
                return val;
            }
            set
            {
                if (emblist.Count > ZERO)
                    emblist[emblist.Count - 1].ImpedanceEven = value;
            }
        }
        private void SetImpedanceEven(int i, double value)
        {

            if ((i >= ZERO) && (i < emblist.Count))
                emblist[i].ImpedanceEven = value;

        }
        private double GetImpedanceEven(int i)
        {

            double val = 0.0;
            if ((i >= ZERO) && (i < emblist.Count))
                val = emblist[i].ImpedanceEven;
            return val;
        }
        public double ImpedanceOdd
        {

            get
            {
                double val = 0.0;
                if (emblist.Count > 0)
                    val = emblist[emblist.Count - 1].ImpedanceOdd;
                return val;
            }
            set
            {
                if (emblist.Count > ZERO)
                    emblist[emblist.Count - 1].ImpedanceOdd = value;
            }
        }
        private void SetImpedanceOdd(int i, double value)
        {

            if ((i >= ZERO) && (i < emblist.Count))
                emblist[i].ImpedanceOdd = value;

        }
        private double GetImpedanceOdd(int i)
        {

            double val = 0.0;
            if ((i >= ZERO) && (i < emblist.Count))
                val = emblist[i].ImpedanceOdd;
            return val;
        }

        /// <summary>
        /// Dispatches on OddEvenType: NONE uses the single-mode value, and EVEN and ODD use the
        /// matching even or odd value. Any other type value does nothing on set and returns 0.0 on
        /// get. All of them follow the zero-based index rule that ignores out-of-range values.
        /// </summary>
        public void SetDielectric(int i, double value, OddEvenType type)
        {
            switch (type)
            {
                case OddEvenType.NONE: SetDielectric(i, value);
                    break;
                case OddEvenType.EVEN: SetDielectricEven(i, value);
                    break;
                case OddEvenType.ODD:
                    SetDielectricOdd(i, value);
                    break;
            }
        }
        public double GetDielectric(int i, OddEvenType type)
        {

            double val = 0.0;
            switch (type)
            {
                case OddEvenType.NONE:
                    val = GetDielectric(i);
                    break;
                case OddEvenType.EVEN:
                    val = GetDielectricEven(i);
                    break;
                case OddEvenType.ODD:
                    val = GetDielectricOdd(i);
                    break;
            }
            return val;
        }
        public void SetlineLoss(int i, double value, OddEvenType type)
        {
            switch (type)
            {
                case OddEvenType.NONE: SetlineLoss(i, value);
                    break;
                case OddEvenType.EVEN: SetLineLossEven(i, value);
                    break;
                case OddEvenType.ODD: SetLineLossOdd(i, value);
                    break;
            }
        }
        public double GetlineLoss(int i, OddEvenType type)
        {

            double val = 0.0;
            switch (type)
            {
                case OddEvenType.NONE:
                    val = GetlineLoss(i);
                    break;
                case OddEvenType.EVEN:
                    val = GetLineLossEven(i);
                    break;
                case OddEvenType.ODD:
                    val = GetLineLossOdd(i);
                    break;
            }
            return val;

        }
        /// <summary>
        /// For impedance, NONE maps to LineImpedance.
        /// </summary>
        public void SetImpedance(int i, double value, OddEvenType type)
        {
            switch (type)
            {
                case OddEvenType.NONE: SetlineImpedance(i, value);
                    break;
                case OddEvenType.EVEN: SetImpedanceEven(i, value);
                    break;
                case OddEvenType.ODD: SetImpedanceOdd(i, value);
                    break;
            }
        }
        public double GetImpedance(int i, OddEvenType type)
        {

            double val = 0.0;
            switch (type)
            {
                case OddEvenType.NONE:
                    val = GetlineImpedance(i);
                    break;
                case OddEvenType.EVEN:
                    val = GetImpedanceEven(i);
                    break;
                case OddEvenType.ODD:
                    val = GetImpedanceOdd(i);
                    break;
            }
            return val;

        }

        #endregion

        #region User 4 port setup
        /// <summary>
        /// The setter replaces the map instance, and the new instance becomes the object that
        /// SetS4PIgnoreTermsAs locks.
        /// </summary>
        public IDictionary<SparamSXPEnum, bool> IsS4PTermsIgnore
        {
            get
            {
                return isS4PTermsIgnored;
            }
            set
            {
                isS4PTermsIgnored = value;
            }
        }
        /// <summary>
        /// index is one-based through CheckCircuitIndex, with 0 meaning the last circuit. This
        /// edits the selected circuit's own map, not the class-level one.
        /// </summary>
        public void SetIsS4PTermsIgnore(int index, SparamSXPEnum key, bool val)
        {
            index = CheckCircuitIndex(index);

            emblist[index].IsS4PTermsIgnore[key] = val;
        }
        public bool GetIsS4PTermsIgnore(int index, SparamSXPEnum key)
        {
            index = CheckCircuitIndex(index);

            return emblist[index].IsS4PTermsIgnore[key];
        }
        /// <summary>
        /// Class-level port map, separate from the per-circuit maps that ApplyEmbedding uses.
        /// </summary>
        public IDictionary<PortNumberEnum, PortNumberEnum> S4PPortsAssignment
        {
            get
            {
                return s4pPortAssignment;
            }
            set
            {
                s4pPortAssignment = value;
            }

        }

        /// <summary>
        /// Edits the selected circuit's port map, using the same one-based index rule.
        /// </summary>
        public void SetS4PPortAssignmentX(int index, PortNumberEnum key, PortNumberEnum val)
        {
            index = CheckCircuitIndex(index);
           

            emblist[index].S4PPortsAssignment[key] = val;
        }
        public PortNumberEnum GetS4PPortAssignmentX(int index, PortNumberEnum key)
        {
            index = CheckCircuitIndex(index);
            return emblist[index].S4PPortsAssignment[key];
        }

        /// <summary>
        /// Converts a one-based circuit number to a list index, with 0 meaning the last circuit.
        /// Example with 3 circuits: 0 gives 2, 1 gives 0, 3 gives 2, and 4 or -1 throw "Network out
        /// of range". An empty list throws "No Network" before any of that.
        /// </summary>
        private int CheckCircuitIndex(int index)
        {
            if (emblist.Count == 0)
                throw new Exception("No Network");

            if (index == 0)
                index = emblist.Count;

            if (index < 0 || index > emblist.Count)
                throw new Exception("Network out of range");

            return index - 1;
        }
        /// <summary>
        /// Value to be set for all terms that are passed through. 0 not thru, 1 - thru. By default 1.
        /// </summary>
        public ushort S4PTransmissionTermSetTo
        {
            get
            {
                return s4pTransmissionTermSetTo;
            }
            set
            {
                // Only 0 and 1 are accepted. Any other value throws a range VNAArgumentException
                // and keeps the current value.
                if ((value != 1) && (value != 0))
                    throw new ObneTec.VNAException.VNAArgumentException(ObneTec.VNAException.ExceptionEnum.VN_ARGUMENT_EXCEPTION_ENUM_GENERIC_ERROR_RANGE, "Value must be 0 or 1.", "GenRange error.");

                s4pTransmissionTermSetTo = value;
            }
        }
        #endregion

        #region Monodimensional DUT
        /// <summary>
        /// S4P data kept per transmission port. When turning off, IsOn cleans each entry and
        /// empties the map. The field is null after deserialization, which the off path checks for.
        /// </summary>
        private IDictionary<TransmissionPort, IS4PData> fourPortDutMatrix;

        public IDictionary<TransmissionPort, IS4PData> FourPortDUTMatrix
        {
            get { return fourPortDutMatrix; }
            internal set { fourPortDutMatrix = value; }
        }
        #endregion
    }
}
