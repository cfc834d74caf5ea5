/*
 * Holds the AutoCal settings for one cal set and maps them onto the RFCalibrator it was built
 * with. Some properties live only in local fields. CalUsed, CalPortSelection,
 * ActiveTransmissionPort and CalType instead read back from the calibrator, or from the two-port
 * subset chosen by CalConfig, so a getter can return something other than the value last set.
 * InitCalA and InitCalB load defaults through the same setters, and that is how those defaults
 * reach the calibrator. A per-port dictionary records whether the AC box is backwards, and
 * SetACBoxBackwards accepts only the ten ports the constructor seeds.
 */
using System;
using System.Collections.Generic;


using ObneTec;
using ObneTec.PostProcessing.Calibration;
using ObneTec.MTEnum;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    /// <summary>
    /// Used for Calibration
    /// </summary>
    internal class AutoCalParams : IAutoCalParams
    {

        /// <summary>
        /// Protected variables
        /// </summary>
        protected bool m_bAutoSense = false;
        protected CalMode m_eCalMode = CalMode.CalBoth;
        protected CalXConfig m_eCalConfig = CalXConfig.CalBoth;
        protected AutoCalType m_eCalType = AutoCalType.Response;
        protected TrueReciprocal m_eTrueReciprocalSetup = TrueReciprocal.NonReciprocal;
        protected PortOrientation m_eAdapterRemovalPortOrientation;
        protected float m_sLength = 0.0f;
        protected string m_ACComPortName = "COM1";

        protected PortNumberEnum m_ePortA = PortNumberEnum.Port1;
        protected PortNumberEnum m_ePortB = PortNumberEnum.Port2;
        protected TransmissionPort m_eActiveTransmissionPort = TransmissionPort.P12;
        protected CalPort m_eCalPortSelection = CalPort.Port1234;

        protected bool m_bACBoxBackwards;
        protected bool m_bCalUsed;
        protected bool m_bAdapterRemoval;

        /// <summary>
        /// The CalConfig value, cast to CalNum, selects which two-port subset of this calibrator
        /// the instance reads and writes.
        /// </summary>
        protected RFCalibrator m_RFCalibrator;
        /// <summary>
        /// Maps each single port or port pair to whether the AC box is backwards for that port; the
        /// constructor seeds it with false for every key.
        /// </summary>
        protected Dictionary<CalPort, bool> m_dicPortOrientationColl = new Dictionary<CalPort, bool>();

        /// <summary>
        /// Constructor
        /// </summary>
        public AutoCalParams(CalXConfig calxconfig, RFCalibrator rfCalObj)
        {
            m_eCalConfig = calxconfig;
            m_RFCalibrator = rfCalObj;

            ISystemConfiguration SystemConfiguration = rfCalObj.ActionClass.ChannelComponents.SysControl.Configuration;

            bool IsExternalPortsTSOn = SystemConfiguration.IsExternalPortsTestSetOn;

            // Read once at construction: with the external-ports test set off, AutoSense starts
            // on, and otherwise it keeps its false default. InitCalA and InitCalB turn it off
            // again.
            if (false == IsExternalPortsTSOn)
            {
                AutoSense = true;
            }

            // Each seeded key is one that ValidatePortOrientationPort accepts, so
            // GetACBoxBackwards succeeds for any of them until the collection is cleared or
            // replaced.
            m_dicPortOrientationColl.Add(CalPort.Port12, false);
            m_dicPortOrientationColl.Add(CalPort.Port13, false);
            m_dicPortOrientationColl.Add(CalPort.Port14, false);
            m_dicPortOrientationColl.Add(CalPort.Port23, false);
            m_dicPortOrientationColl.Add(CalPort.Port24, false);
            m_dicPortOrientationColl.Add(CalPort.Port34, false);
            m_dicPortOrientationColl.Add(CalPort.Port1, false);
            m_dicPortOrientationColl.Add(CalPort.Port2, false);
            m_dicPortOrientationColl.Add(CalPort.Port3, false);
            m_dicPortOrientationColl.Add(CalPort.Port4, false);
        }

        /// <summary>
        /// CalConfig is set before CalType, CalUsed and ActiveTransmissionPort because those
        /// setters pick the calibrator subset or branch on it; moving it later would send these
        /// defaults to whatever set the field named before. For set A, ActiveTransmissionPort
        /// forwards P12 to the calibrator, CalUsed stays local, and CalPortSelection writes
        /// Port1234 to the shared calibrator.
        /// </summary>
        internal void InitCalA()
        {
            AutoSense = false;
            CalConfig                     = CalXConfig.CalSetA;
            CalType                       = AutoCalType.Response;
            TrueReciprocalSetup           = TrueReciprocal.NonReciprocal;
            AdapterRemovalPortOrientation = PortOrientation.Both;
            PortA                         = PortNumberEnum.Port1;
            PortB                         = PortNumberEnum.Port2;
            ActiveTransmissionPort        = TransmissionPort.P12;
            CalPortSelection              = CalPort.Port1234;
            CalUsed                       = true;
            IsAdapterRemovalMode          = false;
        }

        /// <summary>
        /// Does the same as InitCalA for set B on ports 3 and 4. Here CalUsed false is forwarded
        /// through SetCalBIsUsed, while P34 stays only in the local field. Setting
        /// IsAdapterRemovalMode to false leaves the calibrator's CalType unchanged.
        /// </summary>
        internal void InitCalB()
        {
            AutoSense = false;
            CalConfig                     = CalXConfig.CalSetB;
            CalType                       = AutoCalType.Response;
            TrueReciprocalSetup           = TrueReciprocal.NonReciprocal;
            AdapterRemovalPortOrientation = PortOrientation.Both;
            PortA                         = PortNumberEnum.Port3;
            PortB                         = PortNumberEnum.Port4;
            ActiveTransmissionPort        = TransmissionPort.P34;
            CalPortSelection              = CalPort.Port1234;
            CalUsed                       = false;
            IsAdapterRemovalMode          = false;
        }


        public string ACComPortName
        {
            get
            {
                return m_ACComPortName;
            }

            set
            {
                // A null is ignored, so the name keeps its last value, starting from COM1.
                if(value != null)
                {
                    m_ACComPortName = value;
                }
            }
        }

        /// <summary>
        /// Accessor.  Setting the value only affects the calibrator for CalB.
        /// </summary>
        public bool CalUsed
        {
            get
            {
                // The value comes from the calibrator subset for this CalConfig, not from
                // m_bCalUsed, so after a set on set A the getter still reports the calibrator's
                // state.
                return (m_RFCalibrator.TwoPortCalSubSet[(CalNum)m_eCalConfig].IsUsed);
            }

            set
            {
                m_bCalUsed = value;
                if (CalXConfig.CalSetB == m_eCalConfig)
                {
                    m_RFCalibrator.TwoPortCalSubSet.SetCalBIsUsed(value);
                }
            }
        }


        //Mutator
        public bool AutoSense                             
        {
            get
            {
                return m_bAutoSense;
            }

            set
            {
                m_bAutoSense = value;
            }
        }

        public CalMode CalibrationMode
        {
            get
            {
                return m_eCalMode;
            }

            set
            {
                m_eCalMode = value;
            }

        }
        /// <summary>
        /// Specific Cal can either be CalA/B or CalBoth
        /// </summary>
        public CalXConfig CalConfig	 
        {
            get
            {
                return m_eCalConfig;
            }            
            set
            {
                m_eCalConfig = value;
            }
        }
        /// <summary>
        /// Clears the port orientation collection
        /// </summary>
        public void ClearPortOrientationCollection()
        {
            // After clearing, GetACBoxBackwards throws for every port until SetACBoxBackwards adds
            // that port back.
            if (null != m_dicPortOrientationColl)
            {
                m_dicPortOrientationColl.Clear();
            }
        }

        public Dictionary<CalPort, bool> PortOrientationColl
        {
            get
            {
                return m_dicPortOrientationColl;
            }

            set
            {
                // The setter stores the given reference. A null here makes SetACBoxBackwards do
                // nothing and makes GetACBoxBackwards throw.
                m_dicPortOrientationColl = value;
            }
        }


        /// <summary>
        /// Needed to get the ACBoxBackwards properties for a Single Bounce cal per each cal port type
        /// </summary>
        /// <param name="eCalPort"></param>
        /// <returns></returns>
        public bool GetACBoxBackwards(CalPort eCalPort)
        {
            try
            {
                // Example: after construction, Port13 returns false, while Port1234, which is
                // never seeded, throws.
                if ((null != m_dicPortOrientationColl) && (m_dicPortOrientationColl.ContainsKey(eCalPort)))
                {
                    return m_dicPortOrientationColl[eCalPort];
                }
                else
                {
                    throw new Exception("The ACBoxBackwards property is not available for " + eCalPort.ToString());
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
            
        }
        /// <summary>
        /// Takes a CalPort  and compares it to the list of valid calport that we need/want check against
        /// </summary>
        /// <param name="eCalPort">The CalPort to check</param>
        /// <returns>true if the calport is valid</returns>
        private bool ValidatePortOrientationPort(CalPort eCalPort)
        {

            bool bValid = false;

            // Accepts exactly the ten ports the constructor seeds; any other value, such as
            // Port1234, is rejected.
            switch (eCalPort)
            {
                case CalPort.Port1:
                case CalPort.Port2:
                case CalPort.Port3:
                case CalPort.Port4:
                case CalPort.Port12:
                case CalPort.Port13:
                case CalPort.Port14:
                    bValid = true;
                    break;
                case CalPort.Port23:
                case CalPort.Port24:
                case CalPort.Port34:
                    bValid = true;
                    break;
                default:
                    bValid = false;
                    break;
            }
            return bValid;
        }

        /// <summary>
        /// Takes a CalPort and a bool that defines if the ACBox is going to be backwards and puts it in a key/value pair in the appropriate collection
        /// </summary>
        /// <param name="eCalPort">The CalPort gotten from either the CalPort Collection or the Port Orientation Collection</param>
        /// <param name="bACBoxBackwards">Is this acbox backwards or not</param>
        public void SetACBoxBackwards(CalPort eCalPort, bool bACBoxBackwards)
        {
            try
            {
                // With a null dictionary nothing is stored and no exception is raised.
                if (null != m_dicPortOrientationColl)
                {
                    // Removing first lets the Add below replace an existing entry instead of
                    // throwing ArgumentException on a duplicate key.
                    if(m_dicPortOrientationColl.ContainsKey(eCalPort))
                    {
                        m_dicPortOrientationColl.Remove(eCalPort);
                    }
                    
                    // Example: SetACBoxBackwards(Port24, true) replaces the seeded false, and
                    // Port1234 reaches the throw below.
                    if(ValidatePortOrientationPort(eCalPort))
                    {
                        m_dicPortOrientationColl.Add(eCalPort, bACBoxBackwards);
                    }
                    else
                    {
                        throw new Exception("Attempted to add an invalid calport to the port orientation collection");
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Accessor
        /// </summary>
        public CalPort CalPortSelection                   
        {
            get
            {
                // Returns the calibrator's port selection, which the other cal set sharing that
                // calibrator can also change; the local field is written but not read here.
                return m_RFCalibrator.PortSelection;
            }
            
            set
            {
                m_eCalPortSelection = value;
                m_RFCalibrator.PortSelection = m_eCalPortSelection;
            }
            
        }

        /// <summary>
        /// Accessor
        /// </summary>
        public PortNumberEnum PortA                   
        {
            get
            {
                return m_ePortA;
            }
            set
            {
                m_ePortA = value;
            }
        }

        /// <summary>
        /// Accessor
        /// </summary>
        public PortNumberEnum PortB
        {
            get
            {
                return m_ePortB;
            }
            set
            {
                m_ePortB = value;
            }
        }

        /// <summary>
        /// This property is specific to each type of CalSet
        /// </summary>
        public TransmissionPort ActiveTransmissionPort
        {
            get
            {
                // Reads the subset for this CalConfig, so for set B the getter reflects the
                // calibrator rather than the value last set here.
                return (m_RFCalibrator.TwoPortCalSubSet[(CalNum)m_eCalConfig].PortSelection);
            }
            
            set
            {
                m_eActiveTransmissionPort = value;

                // Only set A forwards the port to the calibrator; for any other CalConfig the
                // value is kept in m_eActiveTransmissionPort alone.
                if (CalXConfig.CalSetA == m_eCalConfig)
                {
                    m_RFCalibrator.TwoPortCalSubSet.SetCalAPort(m_eActiveTransmissionPort);
                }
            }
            
        }

        /// <summary>
        /// Accessor 
        /// </summary>
        public bool IsAdapterRemovalMode  
        {
            get
            {
                return m_bAdapterRemoval;
            }
            set
            {
                m_bAdapterRemoval = value;
                
                // Turning the mode on switches the calibrator to a thru-only cal; turning it off
                // leaves the calibrator's CalType as it was.
                if(m_bAdapterRemoval)
                {
                    m_RFCalibrator.CalType = ObneTec.MTEnum.CalType.ThruOnly;     
                }
            }           
        }

        /// <summary>
        /// Three two-port types have an AutoCal counterpart; any other type falls back to Response,
        /// the same result as FullCal.
        /// </summary>
        private AutoCalType ConvertToAutoCalType(TwoPortCalType eTwoPortCalType)
        {
            AutoCalType eAutoCalType = AutoCalType.Response;

            switch (eTwoPortCalType)
            {
                case TwoPortCalType.FullCal:
                    eAutoCalType = AutoCalType.Response;
                    break;
                case TwoPortCalType.NewResponseCal:
                    eAutoCalType = AutoCalType.EnhancedResponse;
                    break;
                case TwoPortCalType.EnhancedThruCal:
                    eAutoCalType = AutoCalType.EnhancedResponseAndIsolation;
                    break;
                default:
                    eAutoCalType = AutoCalType.Response;
                    break;
            }

            return eAutoCalType; 
        }

        /// <summary>
        /// Mutator
        /// </summary>
        public AutoCalType CalType
        {
           get
            {
                CalNum eCalNum = (CalNum)m_eCalConfig;
                AutoCalType eAutoCalType = AutoCalType.Response;

                // ThruOnly, and every type other than OnePort and MultiPort, convert the subset's
                // two-port type. Example: calibrator ThruOnly with subset NewResponseCal gives
                // EnhancedResponse.
                switch (m_RFCalibrator.CalType)
                {
                    case ObneTec.MTEnum.CalType.ThruOnly:
                    {                           
                        eAutoCalType = ConvertToAutoCalType(m_RFCalibrator.TwoPortCalSubSet[eCalNum].CalType);                 
                    }
                    break;

                    case ObneTec.MTEnum.CalType.OnePort:
                    case ObneTec.MTEnum.CalType.MultiPort:
                    {                        
                        // A one-port cal is the single-port AutoCal; for multiport the calibrator enum is
                        // cast straight across, so the two enums must share those values.
                        return m_RFCalibrator.CalType == ObneTec.MTEnum.CalType.OnePort ? AutoCalType.SINGLEPORT : (AutoCalType)m_RFCalibrator.CalType;                        
                    }
                    
                    default:
                    {                           
                        eAutoCalType = ConvertToAutoCalType(m_RFCalibrator.TwoPortCalSubSet[eCalNum].CalType);
                    }
                    break;                
                }
                return eAutoCalType;
            }

            set
            {
                CalNum eCalNum = (CalNum)m_eCalConfig;

                // With the calibrator on neither OnePort nor MultiPort, a value other than
                // AdapterRemoval goes to the subset for this CalConfig, and AdapterRemoval
                // switches on adapter-removal mode instead. In OnePort mode every value is
                // ignored. In MultiPort mode only AdapterRemoval has an effect.
                if ((ObneTec.MTEnum.CalType.OnePort != m_RFCalibrator.CalType) &&
                   (ObneTec.MTEnum.CalType.MultiPort != m_RFCalibrator.CalType))
                {
                    if (AutoCalType.AdapterRemoval != value)
                    {                       
                        // Stores the incoming value in m_eCalType and writes it cast to TwoPortCalType.
                        m_eCalType = value;
                        // The getter reads this back through ConvertToAutoCalType on the subset's
                        // type, not from m_eCalType.
                        m_RFCalibrator.TwoPortCalSubSet[eCalNum].CalType = (TwoPortCalType)m_eCalType;
                        return;
                    }
            
                    // AdapterRemoval is not stored as a cal type. Instead IsAdapterRemovalMode
                    // sets the calibrator to ThruOnly, after which the getter converts the
                    // subset's type.
                    IsAdapterRemovalMode = true;
                    return;
                }
             
                if((ObneTec.MTEnum.CalType.MultiPort == m_RFCalibrator.CalType) && (AutoCalType.AdapterRemoval == value))
                {
                    IsAdapterRemovalMode = true;
                }
            }
        }


        /// <summary>
        /// Accessor
        /// </summary>
        public TrueReciprocal TrueReciprocalSetup                         
        {
            get
            {
                return m_eTrueReciprocalSetup;
            }

            set
            {
                m_eTrueReciprocalSetup = value;
            }
        }

        /// <summary>
        /// Accessor
        /// </summary>
        public PortOrientation AdapterRemovalPortOrientation                       
        {
            get
            {
                // The stored orientation is reported only while adapter-removal mode is on, and
                // otherwise Both; the setter still keeps the value for when the mode turns on.
                if (m_bAdapterRemoval)
                {
                    return (m_eAdapterRemovalPortOrientation);
                }
                else
                {
                    return (PortOrientation.Both);
                }
            }
            set
            {
                m_eAdapterRemovalPortOrientation = value;
            }
        }

        /// <summary>
        /// Accessor
        /// </summary>
        public float Length
        {
            get
            {
                return m_sLength;
            }

            set
            {
                m_sLength = value;
            } 
        }       
    }
}
