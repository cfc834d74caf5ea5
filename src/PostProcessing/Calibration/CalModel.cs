using System;
using System.Text;
using System.Runtime.Serialization;
using ObneTec;
using ObneTec.VNAException;
using ObneTec.PostProcessing.Calibration;
using ObneTec.MTEnum;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    /// <summary>
    /// ICalModel interface definition for a calmodel. Every calmodel will derive classes
    /// from CalModel.
    /// </summary>
    [Serializable]
    internal class CalModel : ICalModel, ISerializable
    {
        /// The standard type: type of the cal model. Initialized to Unknown.
        protected StdType type = StdType.Unknown;
        /// The calmodel's label, string. Initialized to "" (empty).
        private string label = "";
        /// The calmodel's serial number, string. Initialized to "XXXXXX".
        private string serialNumber = "XXXXXX";
        /// Used when the cal model is an s1p file.
        private double length;
        /// The standard's color. Only used for new models, not old ones.
        private CalKitColor stdColor;
        /// Flag to determine if this cal model is an old cal model model loaded from specific cal
        /// process.
        private bool isOldModel;

        /// Flag to determine if cal model is S1P file loaded by user
        private bool isLoadS1P;

        /// File name of S1P file.
        private string s1pFilePath = "";

        /// <summary>
        /// Constructor for this CalModel class. The type stays Unknown until a derived
        /// class sets it.
        /// </summary>
        internal CalModel() { }

        /// Returns a StdType enumerated value of this cal model.
        public StdType Type
        {
            get { return type; }
            set 
            { 
                type = value;
            }
        }

        /// Returns this cal model's label, string
        public string Label
        {
            get { return label; }
            set 
            {
                label = value;
            }
        }

        /// Returns this cal model's serial number, string
        public string SerialNumber
        {
            get 
            {
                return serialNumber; 
            }
            set 
            {
                serialNumber = value;
            }
        }

        /// Returns this cal model's length (when it is a s1p file)
        public double Length
        {
            get {  return length; }
            set {   length = value; }
        }

        /// Returns this standard's color. Obsolete models return "USER" instead of the color.
        public CalKitColor Color
        {
            get
            {
                // Old models always report USER, whatever color is stored. InitializeFromClone
                // reads this getter, so copying from an old model stores USER into stdColor.
                if (isOldModel)
                    return CalKitColor.USER;
                return stdColor;
            }
            set { stdColor = value; }
        }

        /// Flag to determine if this cal model is an old cal model model loaded from specific cal
        /// process (true) or if it is newly defined (false).
        public bool IsOldModel
        {
            get {  return isOldModel; }
            set {  isOldModel = value; }
        }

        /// Flag to determine if cal model is S1P file loaded by user
        public bool IsLoadS1P
        {
            get { return isLoadS1P; }
            set { isLoadS1P = value; }
        }

        /// File name of s1p file.
        public string S1PFilePath
        {
            get { return s1pFilePath; }
            set { s1pFilePath = value; }
        }


        #region internal methods (usually for cloning, for copy cal classes)

        /// <summary>
        /// Deserialization constructor used when de-serializing. Runtime will call this to
        /// re-create (deserialize cal model) from an SystemCalConfig file
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected CalModel(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // Keys must match the names written in GetObjectData exactly. Renaming one on
                // either side breaks loading of saved configuration files.
                type = (StdType) info.GetValue("Type", typeof(StdType));
                label = (String)info.GetString("Label");
                serialNumber = (String)info.GetString("SerialNumber");
                length = info.GetDouble("Length");
                stdColor = (CalKitColor)info.GetValue("StdColor", typeof(CalKitColor));
                isOldModel = info.GetBoolean("IsOldModel");
                isLoadS1P = info.GetBoolean("IsLoadS1P");
                // The key is "S1pFilePath", spelled differently from the property name
                // S1PFilePath, and the read must keep that spelling.
                s1pFilePath = info.GetString("S1pFilePath");
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in serialization of CalModel", e);
                // Base fields are required. A missing key is logged and then rethrown, so the
                // derived constructor never runs.
                throw;
            }
        }

        /// <summary>
        /// Serialization method which adds key/value pairs to the SerializationInfo object
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("Type", type);
                info.AddValue("Label", label);
                info.AddValue("SerialNumber", serialNumber);
                info.AddValue("Length", length);
                info.AddValue("StdColor", stdColor);
                info.AddValue("IsOldModel", isOldModel);
                info.AddValue("IsLoadS1P", isLoadS1P);
                info.AddValue("S1pFilePath", s1pFilePath);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of CalModel.", e);
                // Rethrowing with "throw e" resets the stack trace to this point. The same applies
                // to the other GetObjectData overrides.
                throw e;
            }
        }

        /// <summary>
        /// Helper function that allows the cloning of this object. The calling function
        /// should create this object, then pass the clone to this function to assign the
        /// values of the current object to the clone. This is used for clone() methods for this class.
        /// </summary>
        /// <remarks>
        /// The calling methods must do null checks in case clone is null.
        /// </remarks>
        /// <param name="clone"></param>
        internal void InitializeFromClone(ICalModel clone)
        {
            try
            {
                // Type is copied as well, so the target takes on the source's standard type, not
                // the one its constructor set.
                type = clone.Type;
                Label = clone.Label;
                SerialNumber = clone.SerialNumber;
                length = clone.Length;
                // This reads the Color getter, so an old source model gives USER here instead of
                // its stored color.
                stdColor = clone.Color;
                isOldModel = clone.IsOldModel;
                IsLoadS1P = clone.IsLoadS1P;
                s1pFilePath = clone.S1PFilePath;
            }
            catch (Exception e)
            {
                // Errors during copying are only logged, not rethrown. A null clone or a failing
                // getter leaves a partly copied model with no sign to the caller.
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of CalModel.", e);
            }
        }

        #endregion

    }

    #region old cal model classes

    /// <summary>
    /// class to represent Open calibration
    /// </summary>
    [Serializable]
    internal class OpenModel : CalModel, IOpenModel
    {
        /// <summary>
        /// These are the open standard's four capacitance coefficients. Every constructor sets all
        /// of them, with 0 as the default.
        /// </summary>
        private double cap0;
        private double cap1;
        private double cap2;
        private double cap3;

        public OpenModel()
        {
            type = StdType.Open;
            cap0 = 0;
            cap1 = 0;
            cap2 = 0;
            cap3 = 0;
            Length = 0.0;
            Color = CalKitColor.WHITE;
        }

        /// <summary>
        /// Label is reset to "" here. The base type is Unknown until the line above sets it to
        /// Open.
        /// </summary>
        public OpenModel(double C0, double C1, double C2, double C3, double length)
        {
            type = StdType.Open;
            cap0 = C0;
            cap1 = C1;
            cap2 = C2;
            cap3 = C3;
            Length = length;
            Color = CalKitColor.WHITE;
            Label = "";
        }

        public OpenModel(double C0, double C1, double C2, double C3, double length, CalKitColor col)
        {
            type = StdType.Open;
            cap0 = C0;
            cap1 = C1;
            cap2 = C2;
            cap3 = C3;
            Length = length;
            Color = col;
            Label = "";
        }

        public OpenModel(double C0, double C1, double C2, double C3, double length, string label)
        {
            type = StdType.Open;
            cap0 = C0;
            cap1 = C1;
            cap2 = C2;
            cap3 = C3;
            Length = length;
            Label = label;
            Color = CalKitColor.WHITE;
        }

        public OpenModel(double C0, double C1, double C2, double C3, double length, String label, CalKitColor color)
        {
            type = StdType.Open;
            cap0 = C0;
            cap1 = C1;
            cap2 = C2;
            cap3 = C3;
            Length = length;
            Label = label;
            Color = color;
        }

        public double Capacitance0 { get { return cap0;} set { cap0 = value; } }

        public double Capacitance1
        {
            get { return cap1;}

            set { cap1 = value;    }
        }

        public double Capacitance2 {get { return cap2;} set { cap2 = value; } }

        public double Capacitance3 { get { return cap3;} set  { cap3 = value; } }

        #region internal methods (usully for cloning, copy of cal classes)

        /// <summary>
        /// Deserialization constructor used when de-serializing. Runtime will call this to
        /// re-create (deserialize cal model) from an SystemCalConfig file.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected OpenModel(SerializationInfo info, StreamingContext context)
            :base(info,context)
        {

            try
            {
                cap0 = info.GetDouble("Cap0");
                cap1 = info.GetDouble("Cap1");
                cap2 = info.GetDouble("Cap2");
                cap3 = info.GetDouble("Cap3");
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of OpenModel.", e);
                throw;
            }
        }

        /// <summary>
        /// Serialization method which adds key/value pairs to the SerializationInfo object
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                base.GetObjectData(info, context);
                info.AddValue("Cap0", cap0);
                info.AddValue("Cap1", cap1);
                info.AddValue("Cap2", cap2);
                info.AddValue("Cap3", cap3);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of OpenModel.", e);
                throw e;
            }
        }

        /// <summary>
        /// Helper function that allows the cloning of this object. The calling function
        /// should create this object, then pass the clone to this function to assign the
        /// values of the current object to the clone.
        /// </summary>
        /// <remarks>
        /// Callers of this method must do null checks, in case clone is null.
        /// </remarks>
        /// <param name="clone"></param>
        internal void InitializeFromClone(IOpenModel clone)
        {
            try
            {
                // Base fields are copied first; if that copy fails it only logs, and the
                // capacitances are still copied.
                base.InitializeFromClone(clone);
                cap0  = clone.Capacitance0;
                cap1 = clone.Capacitance1;
                cap2 = clone.Capacitance2;
                cap3 = clone.Capacitance3;
            }
            catch (Exception e)
            {
                // The log message names CalModel even though this is the OpenModel copy.
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of CalModel.", e);
            }
        }
        #endregion
    }

    /// <summary>
    /// Class to represent a Short calibration object. 
    /// </summary>
    [Serializable]
    internal class ShortModel : CalModel, IShortModel
    {
        /// Inductance of the short calibration
        private double ind0;
        /// <summary>
        /// These are the short's inductance coefficients; the first one is ind0 above.
        /// </summary>
        private double ind1;
        private double ind2;
        private double ind3;

        internal void InitializeFromClone(IShortModel clone)
        {
            try
            {
                base.InitializeFromClone(clone);
                ind0 = clone.Inductance0;
                ind1 = clone.Inductance1;
                ind2 = clone.Inductance2;
                ind3 = clone.Inductance3;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of ShortModel.", e);
            }
        }

        public double Inductance0
        {
            get { return ind0; }
            set { ind0 = value; }
        }

        public double Inductance1
        {
            get { return ind1; }
            set { ind1 = value; }
        }

        public double Inductance2
        {
            get { return ind2; }
            set { ind2 = value; }
        }

        public double Inductance3
        {
            get { return ind3; }
            set { ind3 = value; }
        }

        /// <summary>
        /// Default constructor that initializes the instance to default 
        /// values indicating that this is a Short calibration
        /// </summary>
        public ShortModel() 
        {
            type = StdType.Short;
            Color = CalKitColor.BLACK;
            ind0 = 0.0;
            ind1 = 0.0;
            ind2 = 0.0;
            ind3 = 0.0;
            Length = 0.0;
        }

        /// <summary>
        /// Constructs a Short calibration given an integer number which indicates
        /// one of the 3 types: Short, A/2, and A/4
        /// </summary>
        /// <param name="num"></param>
        public ShortModel(int num)
        {
            // Only 0 and 1 are mapped explicitly. Any other value, including negatives, gives
            // ShortByFour, so A/4 is the fallback.
            switch (num)
            {
                case 0:
                    type = StdType.Short;
                    break;
                case 1:
                    type = StdType.ShortByTwo;
                    break;
                default:
                    type = StdType.ShortByFour;
                    break;
            }

            Color = CalKitColor.BLACK;
            ind0 = 0.0;
            ind1 = 0.0;
            ind2 = 0.0;
            ind3 = 0.0;
            Length = 0.0;
        }

        /// <summary>
        /// Constructs a Short calibration with the given inductances
        /// </summary>
        /// <param name="L0"></param>
        /// <param name="L1"></param>
        /// <param name="L2"></param>
        /// <param name="L3"></param>
        public ShortModel(double L0, double L1, double L2, double L3, double length)
        {
            type = StdType.Short;
            ind0 = L0;
            ind1 = L1;
            ind2 = L2;
            ind3 = L3;
            Length = length;
            Color = CalKitColor.BLACK;
        }

        public ShortModel(double L0, double L1, double L2, double L3, double length, CalKitColor col)
        {
            type = StdType.Short;
            ind0 = L0;
            ind1 = L1;
            ind2 = L2;
            ind3 = L3;
            Length = length;
            Color = col;
        }

        public ShortModel(double L0, double L1, double L2, double L3, double length, String label)
        {
            type = StdType.Short;
            ind0 = L0;
            ind1 = L1;
            ind2 = L2;
            ind3 = L3;
            Length = length;
            Label = label;
            Color = CalKitColor.BLACK;
        }

        public ShortModel(double L0, double L1, double L2, double L3, double length, String label, CalKitColor color)
        {
            type = StdType.Short;
            ind0 = L0;
            ind1 = L1;
            ind2 = L2;
            ind3 = L3;
            Length = length;
            Label = label;
            Color = color;
        }

        #region internal methods (usually for cloning, copy of cal classes)
        /// <summary>
        /// Deserialization constructor used when de-serializing. Runtime will call this to
        /// re-create ShortModel from an SystemCalConfig file
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected ShortModel(SerializationInfo info, StreamingContext context)
            :base(info,context)
        {
            try
            {
                ind0 = info.GetDouble("Ind0");
                ind1 = info.GetDouble("Ind1");
                ind2 = info.GetDouble("Ind2");
                ind3 = info.GetDouble("Ind3");
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of ShortModel.", e);
                throw;
            }
        }

        /// <summary>
        /// Serialization method which adds key/value pairs to the SerializationInfo object
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                base.GetObjectData(info, context);
                info.AddValue("Ind0", ind0);
                info.AddValue("Ind1", ind1);
                info.AddValue("Ind2", ind2);
                info.AddValue("Ind3", ind3);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of ShortModel.", e);
                throw e;
            }
        }

        #endregion
    }

    /// <summary>
    /// Class to represent a Load calibration object
    /// </summary>
    [Serializable]
    internal class LoadModel : CalModel, ILoadModel
    {
        /// Resistive component of the Load Calibration
        private double resistance;
        /// Line Impedance component of the Load Calibration
        private double lineImped;
        /// Capacitance of the Load
        private double capacitance;
        /// <summary>
        /// These extra capacitances are stored under optional keys, so files without them load as
        /// 0.
        /// </summary>
        private double capacitance1;
        private double capacitance2;
        private double capacitance3;
        /// Inductance of the Load
        private double ind0;
        private double ind1;
        private double ind2;
        private double ind3;
        private double length1;
        private double length2;
        private double length3;

        /// <summary>
        /// Initializes a Load calibration to default values. Resistance and LineImped
        /// both default to 50 ohms.
        /// </summary>
        public LoadModel()
        {
            // Capacitance, the extra capacitances and the three extra lengths are not set here, so
            // they keep the default of 0.
            type = StdType.Load;     
            Resistance = 50.0;
            LineImped = 50.0;
            ind0 = 0.0;
            ind1 = 0.0;
            ind2 = 0.0;
            ind3 = 0.0;
            Color = CalKitColor.GREEN;
        }

        /// <summary>
        /// Constructs a Load calibration with the given resistance, line impedance,
        /// capacitance and inductances.
        /// </summary>
        public LoadModel(double resistance, double Z, double C0, double L0, double L1, double L2, double L3)
        {
            type = StdType.Load;
            this.resistance = resistance;
            lineImped = Z;
            capacitance = C0;
            ind0 = L0;
            ind1 = L1;
            ind2 = L2;
            ind3 = L3;
            Color = CalKitColor.GREEN;
        }

        public LoadModel(double resistance, double Z, double C0, double L0, double L1, double L2, double L3, CalKitColor col)
        {
            type = StdType.Load;
            this.resistance = resistance;
            lineImped = Z;
            capacitance = C0;
            ind0 = L0;
            ind1 = L1;
            ind2 = L2;
            ind3 = L3;
            Color = col;
        }

        public LoadModel(double resistance, double Z, double C0, double L0, double L1, double L2, double L3, String label)
        {
            type = StdType.Load;
            this.resistance = resistance;
            lineImped = Z;
            capacitance = C0;
            ind0 = L0;
            ind1 = L1;
            ind2 = L2;
            ind3 = L3;
            Label = label;
            Color = CalKitColor.GREEN;
        }

        public LoadModel(double resistance, double Z, double C0, double L0, double L1, double L2, double L3, String label, CalKitColor color)
        {
            type = StdType.Load;
            this.resistance = resistance;
            lineImped = Z;
            capacitance = C0;
            ind0 = L0;
            ind1 = L1;
            ind2 = L2;
            ind3 = L3;
            Label = label;
            Color = color;
        }

        /// <summary>
        /// Resistive portion of the Load Model.
        /// </summary>
        public double Resistance
        {
            get
            {
                return resistance;
            }
            set
            {
                resistance = value;
            }
        }

        /// <summary>
        /// Line Impedance portion of the Load Model
        /// </summary>
        public double LineImped
        {
            get
            {
                return lineImped;
            }
            set
            {
                lineImped = value;
            }
        }

        /// <summary>
        /// Capacitance of the Load
        /// </summary>
        public double Capacitance
        {
            get
            {
                return capacitance;
            }
            set
            {
                capacitance = value;
            }
        }

        public double Capacitance1
        {
            get
            {
                return capacitance1;
            }
            set
            {
                capacitance1 = value;
            }
        }

        public double Capacitance2
        {
            get
            {
                return capacitance2;
            }
            set
            {
                capacitance2 = value;
            }
        }

        public double Capacitance3
        {
            get
            {
                return capacitance3;
            }
            set
            {
                capacitance3 = value;
            }
        }


        /// <summary>
        /// Inductance of the Load model
        /// </summary>
        public double Inductance0
        {
            get
            {
                return ind0;
            }
            set
            {
                ind0 = value;
            }
        }

        public double Inductance1
        {
            get
            {
                return ind1;
            }
            set
            {
                ind1 = value;
            }
        }

        public double Inductance2
        {
            get
            {
                return ind2;
            }
            set
            {
                ind2 = value;
            }
        }

        public double Inductance3
        {
            get
            {
                return ind3;
            }
            set
            {
                ind3 = value;
            }
        }
        public double Length1
        {
            get { return length1; }
            set { length1 = value; }
        }

        public double Length3
        {
            get { return length3; }
            set { length3 = value; }
        }

        public double Length2
        {
            get { return length2; }
            set { length2 = value; }
        }


        #region internal methods (usually for cloning, copy of cal classes)
        /// <summary>
        /// Deserialization constructor used when de-serializing. Runtime will call this to
        /// re-create LoadModel from an SystemCalConfig file
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected LoadModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            try
            {
                ind0 = info.GetDouble("Ind0");
                ind1 = info.GetDouble("Ind1");
                ind2 = info.GetDouble("Ind2");
                ind3 = info.GetDouble("Ind3");
                resistance = info.GetDouble("Resistance");
                lineImped = info.GetDouble("LineImped");
                capacitance = info.GetDouble("Capacitance");
                // The extra lengths and capacitances sit in their own try so a file without these
                // keys still loads. Whatever was read before the first missing key is kept and the
                // rest stay zero.
                try
                {
                    length1 = info.GetDouble("L1");
                    length2 = info.GetDouble("L2");
                    length3 = info.GetDouble("L3");
                    capacitance1 = info.GetDouble("Capacitance1");
                    capacitance2 = info.GetDouble("Capacitance2");
                    capacitance3 = info.GetDouble("Capacitance3");
                }
                catch (Exception)
                {
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of LoadModel", e);
                throw;
            }
        }

        /// <summary>
        /// Serialization method which adds key/value pairs to the SerializationInfo object
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                base.GetObjectData(info, context);
                info.AddValue("Ind0", ind0);
                info.AddValue("Ind1", ind1);
                info.AddValue("Ind2", ind2);
                info.AddValue("Ind3", ind3);
                info.AddValue("Resistance", resistance);
                info.AddValue("LineImped", lineImped);
                info.AddValue("Capacitance", capacitance);
                // These six values are written last so an older reader that ignores them can still
                // load the required fields.
                try
                {
                    info.AddValue("Capacitance1", capacitance1);
                    info.AddValue("Capacitance2", capacitance2);
                    info.AddValue("Capacitance3", capacitance3);
                    info.AddValue("L1", length1);
                    info.AddValue("L2", length2);
                    info.AddValue("L3", length3);
                }
                catch (Exception)
                {
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of LoadModel.", e);
                throw e;
            }
        }


        /// <summary>
        /// Copies base fields and then all load coefficients, including the optional lengths and
        /// capacitances. Like the other copies it only logs on failure.
        /// </summary>
        internal void InitializeFromClone(ILoadModel clone)
        {
            try
            {
                base.InitializeFromClone(clone);
                ind0 = clone.Inductance0;
                ind1 = clone.Inductance1;
                ind2 = clone.Inductance2;
                ind3 = clone.Inductance3;
                resistance = clone.Resistance;
                lineImped = clone.LineImped;
                capacitance = clone.Capacitance;
                length1 = clone.Length1;
                length2 = clone.Length2;
                length3 = clone.Length3;
                capacitance1 = clone.Capacitance1;
                capacitance2 = clone.Capacitance2;
                capacitance3 = clone.Capacitance3;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of LoadModel.", e);
            }
        }

        #endregion

    }

    /// <summary>
    /// Class to represent a Simplified Load calibration object
    /// </summary>
    [Serializable]
    internal class SimplifiedLoadModel : CalModel, ISimplifiedLoadModel
    {
        /// Resistive component of the Simplified Load Calibration
        private double resistance = 50.0;
        /// <summary>
        /// The default is 0, except in the two-argument constructor, which sets it from L0.
        /// </summary>
        private double inductance;

        /// <summary>
        /// Initializes a Simplified Load calibration to default values.  Resistance defaults to 50 ohms.
        /// </summary>
        public SimplifiedLoadModel() 
        {
            // The simplified load uses the same StdType.Load as the full LoadModel, so callers
            // can't tell the two apart by Type alone.
            type = StdType.Load;
            Color = CalKitColor.GREEN;
            resistance = 50.0;
            inductance = 0.0;
        }

        /// <summary>
        /// Constructs a Simplified Load calibration object with a resistance and an inductance 
        /// </summary>
        /// <param name="Z"></param>
        /// <param name="L0"></param>
        public SimplifiedLoadModel(double Z, double L0)
        {
            // This constructor leaves Color at its default value, not GREEN like the default
            // constructor. Here Z is stored as resistance.
            type = StdType.Load;
            resistance = Z;
            inductance = L0;
        }

        #region internal methods (usually for cloning, copy of cal classes)
        /// <summary>
        /// Deserialization constructor used when de-serializing. Runtime will call this to
        /// re-create SimplifiedLoadModel from an SystemCalConfig file
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected SimplifiedLoadModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            try
            {
                resistance = info.GetDouble("Resistance");
                inductance = info.GetDouble("Inductance");
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of SimplifiedLoadModel.", e);
                throw;
            }
        }

        /// <summary>
        /// Serialization method which adds key/value pairs to the SerializationInfo object
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                base.GetObjectData(info, context);
                info.AddValue("Resistance", resistance);
                info.AddValue("Inductance", inductance);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SimplifiedLoadModel.", e);
                throw e;
            }
        }

        /// <summary>
        /// Helper function that allows the cloning of this object. The calling function
        /// should create this object, then pass the clone to this function to assign the
        /// values of the current object to the clone.
        /// </summary>
        /// <remarks>
        /// Callers of this method must do null checks, in case clone is null.
        /// </remarks>
        /// <param name="clone"></param>
        internal void InitializeFromClone(ISimplifiedLoadModel clone)
        {
            try
            {
                base.InitializeFromClone(clone);
                resistance = clone.Resistance;
                // This goes through the Inductance property, which is a plain field store, so it
                // has the same effect as a direct assignment.
                Inductance = clone.Inductance;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of simplifiedLoadModel.", e);
            }
        }
        #endregion


        /// <summary>
        /// Resistive portion of the Simplified Load Model.
        /// </summary>
        public double Resistance
        {
            get { return resistance; }
            set { resistance = value; }
        }

        public double Inductance
        {
            get
            {
                return inductance;
            }
            set
            {
                inductance = value;
            }

        }
    }

    /// <summary>
    /// Class to represent a Thru calibration object
    /// </summary>
    [Serializable]
    internal class ThruRecipModel : CalModel, IThruRecipModel
    {
        /// Flag to include S21 (S12) when performing the calibration
        private bool useReciprocal;
        /// Impedance of Thru to other cal standards as defined in cal kit.
        private double impedance = 50;

        /// Delay due to line loss incurred by Thru components.
        private double lineLoss;
        /// Reference frequency
        private double refFreq;
        /// <summary>
        /// The port this thru applies to. It is decided at construction, and the S21 thru starts
        /// included.
        /// </summary>
        private TransmissionPort portId;
        private bool isIncluded;
        /// <summary>
        /// The parent is used to read system configuration and to request coefficient work. It may
        /// be null after deserialization until SetParent is called.
        /// </summary>
        private IICommonRFCalParamAccess commonStruct;
        /// <summary>
        /// publish event that occurs when ThruParams are changed.
        /// </summary>
        public event EventHandler ThruParamsEvent;


        public ThruRecipModel(TransmissionPort id, IICommonRFCalParamAccess c)
        {
            type = StdType.Thru;

            useReciprocal = false;
            impedance = 50;
            lineLoss = 0.0;
            refFreq = 0.0;
            portId = id;
            commonStruct = c;
            // Only the S21 thru starts included. It goes through the IsIncluded setter, so a
            // non-null parent is told to reassign coefficients; other ports stay false and notify
            // nothing.
            if (id == TransmissionPort.S21)
                IsIncluded = true;
        }

        #region internal methods ( Usually for cloning, copy of cal classes)

        /// <summary>
        /// Deserialization constructor used when de-serializing. Runtime will call this to
        /// re-create ThruRecipModel from an SystemCalConfig file
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected ThruRecipModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            try
            {
                // Only the first four thru keys are required; a missing one is logged and
                // rethrown.
                useReciprocal = info.GetBoolean("UseReciprocal");
                impedance = info.GetDouble("Impedance");
                lineLoss = info.GetDouble("LineLoss");
                refFreq = info.GetDouble("RefFreq");
                // IsIncluded and PortId are optional in this stream. If IsIncluded is missing,
                // both keep their defaults (false and the enum's zero value), and the error is
                // neither logged nor rethrown.
                try
                {
                    isIncluded = info.GetBoolean("IsIncluded");
                    portId = (TransmissionPort) info.GetValue("PortId", typeof(TransmissionPort));
                }
                catch (Exception)
                {
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of ThruRecipModel.", e);
                throw;
            }
        }

        /// <summary>
        /// Serialization method which adds key/value pairs to the SerializationInfo object
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                base.GetObjectData(info, context);
                info.AddValue("UseReciprocal", useReciprocal);
                info.AddValue("Impedance", impedance);
                info.AddValue("LineLoss", lineLoss);
                info.AddValue("RefFreq", refFreq);
                try
                {
                    info.AddValue("IsIncluded", isIncluded);
                    info.AddValue("PortId", portId);
                }
                catch (Exception)
                {   
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of ThruRecipModel.", e);
                throw e;
            }
        }

        /// <summary>
        /// Reattaches the parent after deserialization, since commonStruct is not written to the
        /// stream.
        /// </summary>
        internal void SetParent(IICommonRFCalParamAccess c)
        {
            commonStruct = c;
        }

        #endregion

        /// <summary>
        /// Flag to include S21 (S12) when performing the calibration
        /// </summary>
        public bool UseReciprocal
        {
            get { return useReciprocal;}
            set 
            {
                try
                {
                    // The external test set check runs only when enabling. Turning reciprocal off
                    // is always accepted, and if commonStruct is null the null dereference is
                    // rethrown by the catch below.
                    if (value && commonStruct.SysConfig.IsExternalPortsTestSetOn)
                    {
                        // With the external test set on, reciprocal is refused only for the S21
                        // and S43 thrus. The exception leaves useReciprocal unchanged.
                        if (PortId == TransmissionPort.S21 || PortId == TransmissionPort.S43)
                        {
                            throw new VNAArgumentException(ExceptionEnum.VNAException_InvalidArgumentException,
                                "Can't do reciprocal between current ports with External test set.", "Not Allowed.");
                        }
                    }
                    useReciprocal = value;
                }
                catch (VNAArgumentException ex) { throw ex; }
                catch(Exception e){throw e;}
                finally
                {
                    // Reciprocal changes ask for coefficient regeneration, while IsIncluded
                    // changes ask for reassignment.
                    if(commonStruct != null)
                        commonStruct.SetActionNeeded(CalActionNeeded.REGENERATE_COEFS);
                    if (ThruParamsEvent != null)
                        ThruParamsEvent(this, new OneParamEventArg<IThruRecipModel>(this));
                }
            }
        }

        /// <summary>
        /// Impedance of Thru to other cal standards as defined in cal kit.
        /// </summary>
        public double Impedance
        {
            get { return impedance;}
            set 
            {
                try
                {
                   impedance = value;
                }
                catch (Exception e) { throw e; }
                finally
                {
                    // Impedance, LineLoss and RefFrequency notify listeners on every set, even if
                    // the value is unchanged. Unlike UseReciprocal, they don't request
                    // regeneration.
                    if (ThruParamsEvent != null)
                        ThruParamsEvent(this, new OneParamEventArg<IThruRecipModel>(this));
                }
            }
        }

        /// <summary>
        /// Delay due to line loss incurred by Thru components.
        /// </summary>
        public double LineLoss
        {
            get { return lineLoss;}
            set 
            {
                 try
                {
                    lineLoss = value;
                }
                catch (Exception e) { throw e; }
                finally
                {
                    if (ThruParamsEvent != null)
                        ThruParamsEvent(this, new OneParamEventArg<IThruRecipModel>(this));
                }
            }
        }

        /// <summary>
        /// Reference frequency
        /// </summary>
        public double RefFrequency
        {
            get { return refFreq;}
            set 
            {
                try
                {
                    refFreq = value;
                }
                catch (Exception e) { throw e; }
                finally
                {
                    if (ThruParamsEvent != null)
                        ThruParamsEvent(this, new OneParamEventArg<IThruRecipModel>(this));
                }
            }
        }

        /// <summary>
        /// This is read-only and is set only by the constructor or by deserialization.
        /// </summary>
        public TransmissionPort PortId
        {
            get { return portId; }
        }

        public bool IsIncluded
        {
            get { return isIncluded; }
            set
            {
                // Setting the same value again does nothing, so repeated assignments don't
                // schedule extra reassignment work.
                if (isIncluded != value)
                {
                    isIncluded = value;
                    if (commonStruct != null)
                        commonStruct.SetActionNeeded(CalActionNeeded.REASSIGN_COEFS);
                }
            }
        }

        /// <summary>
        /// Sets the flag without raising the reassign request that the IsIncluded setter would
        /// make.
        /// </summary>
        internal void SetIsIncludeWithOutConfiguringBits(bool val)
        {
            isIncluded = val;
        }
    }

    #endregion
}
