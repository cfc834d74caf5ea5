/*
 * Stores circuit settings in a form XmlSerializer can read and write. EdeCircuitItem is a flat
 * record of public fields that can be filled with defaults, from explicit arguments, or by copying
 * an IEdeCircuit. EdeCircuitList is the XML root: items go into a private ArrayList through
 * AddItem or the EdeCircuits setter, and the EdeCircuits getter hands them to the serializer as a
 * typed array. When loading, the serializer builds each object with its parameterless constructor
 * and then assigns the values it finds in the XML.
 */
using System.Xml.Serialization;
using System.Collections;
using ObneTec.PostProcessing;
using ObneTec;
namespace VallaLio.Impl.PostProcessing
{
    // For de-serialzing circuit data 
    public class EdeCircuitItem
    {
        /// <summary>
        /// Each public field becomes a child element named after the field. Renaming a field
        /// changes the XML format, and older files will then leave the renamed field at its
        /// constructor value.
        /// </summary>
        public double DiectricAlt;
        public double ImpedanceAlt;
        public double LossAlt;
        public string S2PFileSpec;
        public string S4PFileSpec;
        public bool IsSwapPort;
        public MTEnum.CircuitType CircuitType;
        public MTEnum.EmbedType EmbedType;
        public MTEnum.CalPort CalPort;
        public double Cap1;
        public double Ind1;
        public double Resistance;
        public double LineLoss;
        public double Length;
        public double RefFrequency;
        public double LineImpedance;
        public double RelDielectric;
        public MTEnum.PortNumberEnum Port1Port;
        public bool S4P_S11Ignored;
        public bool S4P_S12Ignored;
        public bool S4P_S21Ignored;
        public bool S4P_S22Ignored;
        public bool S4P_S13Ignored;
        public bool S4P_S14Ignored;
        public bool S4P_S23Ignored;
        public bool S4P_S24Ignored;
        public bool S4P_S31Ignored;
        public bool S4P_S32Ignored;
        public bool S4P_S33Ignored;
        public bool S4P_S34Ignored;
        public bool S4P_S41Ignored;
        public bool S4P_S42Ignored;
        public bool S4P_S43Ignored;
        public bool S4P_S44Ignored;
        /// <summary>
        /// These initializers also run before the IEdeCircuit constructor. When that constructor
        /// finds no port assignment, Port2Port to Port4Port keep these values.
        /// </summary>
        public ushort S4pTransmissionTermSetTo = 1;
        public MTEnum.PortNumberEnum Port2Port = MTEnum.PortNumberEnum.Port2;
        public MTEnum.PortNumberEnum Port3Port = MTEnum.PortNumberEnum.Port3;
        public MTEnum.PortNumberEnum Port4Port = MTEnum.PortNumberEnum.Port4;
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor. It runs before the file's
        /// values are assigned, so any field missing from the XML keeps the value set here.
        /// </summary>
        public EdeCircuitItem()
        {
            S2PFileSpec ="";
            S4PFileSpec="";
            IsSwapPort = false;
            EmbedType = MTEnum.EmbedType.none;
            CircuitType = MTEnum.CircuitType.none;
            CalPort = MTEnum.CalPort.none;
            Cap1 = 0;
            Ind1 = 0;
            Resistance = 0;
            LineLoss = 0;
            Length = 0;
            RefFrequency =0;
            LineImpedance =0;
            RelDielectric =0;
            DiectricAlt  = 0;
            LossAlt = 0;
            ImpedanceAlt =0;

            S4P_S11Ignored = false;
            S4P_S12Ignored = false;
            S4P_S21Ignored = false;
            S4P_S22Ignored = false;
            S4P_S13Ignored = false;
            S4P_S14Ignored = false;
            S4P_S23Ignored = false;
            S4P_S24Ignored = false;
            S4P_S31Ignored = false;
            S4P_S32Ignored = false;
            S4P_S33Ignored = false;
            S4P_S34Ignored = false;
            S4P_S41Ignored = false;
            S4P_S42Ignored = false;
            S4P_S43Ignored = false;
            S4P_S44Ignored = false;
            S4pTransmissionTermSetTo = 1;

            Port1Port = MTEnum.PortNumberEnum.Port1;
            Port2Port = MTEnum.PortNumberEnum.Port2;
            Port3Port = MTEnum.PortNumberEnum.Port3;
            Port4Port = MTEnum.PortNumberEnum.Port4;
        }

        /// <summary>
        /// Only the two-port file spec is taken from the arguments. S4PFileSpec keeps its default
        /// of null, and the three Alt values keep zero, because this constructor never assigns
        /// them.
        /// </summary>
        public EdeCircuitItem(string filespec, bool isSwapPrt,MTEnum.EmbedType embtype, 
                    MTEnum.CircuitType ckttype, MTEnum.CalPort cport,
                    double c1, double i1, double r, double loss, double len,
                    double frequency, double impedance, double dielectric)
        {
            S2PFileSpec = filespec;
            IsSwapPort = isSwapPrt;
            EmbedType = embtype;
            CircuitType = ckttype;
            CalPort = cport;
            Cap1 = c1;
            Ind1 = i1;
            Resistance = r;
            LineLoss = loss;
            Length = len;
            RefFrequency = frequency;
            LineImpedance = impedance;
            RelDielectric = dielectric;

            S4P_S11Ignored = false;
            S4P_S12Ignored = false;
            S4P_S21Ignored = false;
            S4P_S22Ignored = false;
            S4P_S13Ignored = false;
            S4P_S14Ignored = false;
            S4P_S23Ignored = false;
            S4P_S24Ignored = false;
            S4P_S31Ignored = false;
            S4P_S32Ignored = false;
            S4P_S33Ignored = false;
            S4P_S34Ignored = false;
            S4P_S41Ignored = false;
            S4P_S42Ignored = false;
            S4P_S43Ignored = false;
            S4P_S44Ignored = false;
            S4pTransmissionTermSetTo = 1;

            Port1Port = MTEnum.PortNumberEnum.Port1;
            Port2Port = MTEnum.PortNumberEnum.Port2;
            Port3Port = MTEnum.PortNumberEnum.Port3;
            Port4Port = MTEnum.PortNumberEnum.Port4;
        }
        /// <summary>
        /// Copies a live circuit into a serializable snapshot. The Odd properties of the circuit
        /// are stored in the Alt fields, so a loader must read them back from LossAlt, DiectricAlt
        /// and ImpedanceAlt.
        /// </summary>
        public EdeCircuitItem(IEdeCircuit ckt)
        {
            S2PFileSpec = ckt.S2PFileSpec;
            S4PFileSpec = ckt.S4PFileSpec;
            IsSwapPort  = ckt.IsSwapPort;
            EmbedType  = ckt.EmbedType;
            CircuitType  = ckt.CircuitType;
            CalPort  = ckt.CalPort;
            Cap1  = ckt.Cap1;
            Ind1  = ckt.Ind1;
            Resistance  = ckt.Resistance;
            LineLoss  = ckt.LineLoss;
            Length  = ckt.Length;
            RefFrequency  = ckt.RefFrequency;
            LineImpedance  = ckt.LineImpedance;
            RelDielectric  = ckt.RelDielectric;
            LossAlt    = ckt.LossOdd;
            DiectricAlt = ckt.RelDieletricOdd;
            ImpedanceAlt = ckt.ImpedanceOdd;
            // The ignore flags are looked up by SparamSXPEnum key. When the circuit has no table,
            // every flag stays at its default of false.
            if(ckt.IsS4PTermsIgnore!=null)
            {
                S4P_S11Ignored = ckt.IsS4PTermsIgnore[MTEnum.SparamSXPEnum.SParam_S11];
                S4P_S12Ignored = ckt.IsS4PTermsIgnore[MTEnum.SparamSXPEnum.SParam_S12];
                S4P_S21Ignored = ckt.IsS4PTermsIgnore[MTEnum.SparamSXPEnum.SParam_S21];
                S4P_S22Ignored = ckt.IsS4PTermsIgnore[MTEnum.SparamSXPEnum.SParam_S22];
                S4P_S13Ignored = ckt.IsS4PTermsIgnore[MTEnum.SparamSXPEnum.SParam_S13];
                S4P_S14Ignored = ckt.IsS4PTermsIgnore[MTEnum.SparamSXPEnum.SParam_S41];

                S4P_S23Ignored = ckt.IsS4PTermsIgnore[MTEnum.SparamSXPEnum.SParam_S23];
                S4P_S24Ignored = ckt.IsS4PTermsIgnore[MTEnum.SparamSXPEnum.SParam_S42];

                S4P_S31Ignored = ckt.IsS4PTermsIgnore[MTEnum.SparamSXPEnum.SParam_S31];
                S4P_S32Ignored = ckt.IsS4PTermsIgnore[MTEnum.SparamSXPEnum.SParam_S32];
                S4P_S33Ignored = ckt.IsS4PTermsIgnore[MTEnum.SparamSXPEnum.SParam_S33];
                S4P_S34Ignored = ckt.IsS4PTermsIgnore[MTEnum.SparamSXPEnum.SParam_S43];

                S4P_S41Ignored = ckt.IsS4PTermsIgnore[MTEnum.SparamSXPEnum.SParam_S14];
                S4P_S42Ignored = ckt.IsS4PTermsIgnore[MTEnum.SparamSXPEnum.SParam_S24];
                S4P_S43Ignored = ckt.IsS4PTermsIgnore[MTEnum.SparamSXPEnum.SParam_S34];
                S4P_S44Ignored = ckt.IsS4PTermsIgnore[MTEnum.SparamSXPEnum.SParam_S44];

            }
            // This value overwrites the field initializer of 1 with whatever the circuit holds.
            S4pTransmissionTermSetTo= ckt.S4PTransmissionTermSetTo;

            // The port mapping is optional on the circuit. When it is absent, Port2Port to
            // Port4Port keep their field initializers.
            if(ckt.S4PPortsAssignment!=null)
            {
                Port1Port = ckt.S4PPortsAssignment[MTEnum.PortNumberEnum.Port1];
                Port2Port = ckt.S4PPortsAssignment[MTEnum.PortNumberEnum.Port2];
                Port3Port = ckt.S4PPortsAssignment[MTEnum.PortNumberEnum.Port3];
                Port4Port = ckt.S4PPortsAssignment[MTEnum.PortNumberEnum.Port4];
            }
        }
    }

    [XmlRoot("EdeCircuitRoot", Namespace="", IsNullable=false)]
    public class EdeCircuitList
    {
        /// <summary>
        /// This list is private and exposes no property of its own, so the serializer never writes
        /// it directly; it only reaches the XML through EdeCircuits.
        /// </summary>
        private ArrayList circuitList;
        /// <summary>
        /// This value is written as an attribute on the root element. When loading, it is replaced
        /// by the file's attribute if there is one, otherwise it stays "1.0".
        /// </summary>
        [XmlAttribute(AttributeName="EdeCircuitVersion")]
        public string version = "1.0";
        public EdeCircuitList()
        {
            circuitList = new ArrayList();
        }
        /// <summary>
        /// Produces an EdeCircuitArray element holding one EdeCircuit element per item. Loading
        /// goes through the setter below.
        /// </summary>
        [XmlArray("EdeCircuitArray"),XmlArrayItem("EdeCircuit",typeof(EdeCircuitItem))]
        public EdeCircuitItem[] EdeCircuits
        {
            get
            {
                // Builds a new array on every call, so changing the returned array does not change
                // the list. The cast is valid because AddItem and the setter accept only
                // EdeCircuitItem values (or null).
                return (EdeCircuitItem[])circuitList.ToArray(typeof(EdeCircuitItem));
            }
            set
            {
                // A null assignment is ignored, and the items already held are kept.
                if(value==null) return;
                // The incoming items are copied into a fresh list, replacing any added before. For
                // example, calling AddItem twice and then assigning a three-item array leaves
                // three items.
                circuitList = new ArrayList(value);
            }
        }
        /// <summary>
        /// Appends the item to the end of the list; the getter returns items in the order they were
        /// added.
        /// </summary>
        public void AddItem(EdeCircuitItem item)
        {
            circuitList.Add(item);
        }
    }
}
