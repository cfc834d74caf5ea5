/*
 * Holds one port's impedance setting as a resistive and a reactive part, defaulting to 50 and 0.
 * The public setters pass each new value through a range validator and then report the stored
 * value, with the port number, to the parent ImpedanceTransformation. Initialize and SetToDefault
 * write the fields directly, with no validation and no notification. The port number and both
 * parts round-trip through ISerializable under the keys PortNum, Resistive and Reactive. The
 * parent link is not stored, so it has to be assigned again before either setter is used.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using VallaLio.Impl.ActionClass;
using VallaLio.Impl.Validation;


namespace VallaLio.Impl.PostProcessing
{
    [Serializable()]
    internal class ImpedanceTransformationPort : ObneTec.PostProcessing.IImpedanceTransformationPort, ISerializable
    {
        #region Private Variables
        private ObneTec.MTEnum.PortNumberEnum port;
        private double resistive = 50;
        /// <summary>
        /// Resistive bounds are 0.001 to 1e6 and reactive bounds are -1e6 to 1e6. Either validator
        /// can be replaced through its internal property, which changes what the matching setter
        /// accepts.
        /// </summary>
        private Validator<double> resistiveValidator = new RangeValidator<double>(new ValidationSpec<double>(0.001, 1e6));
        private Validator<double> reactiveValidator = new RangeValidator<double>(new ValidationSpec<double>(-1e6, 1e6));
        
        private ImpedanceTransformation parent;
        private double reactive;
        #endregion Private Variables

        #region Constructor(s)
        
        // Creates an initializes the properties that are not happen to be the default values
        internal ImpedanceTransformationPort(ObneTec.MTEnum.PortNumberEnum port, ImpedanceTransformation ctrl)
        {
            this.port = port;
            this.Parent = ctrl;

            resistive = 50;
            reactive = 0;
        }

        // Creates and initializes the properties from Serialized station
        protected ImpedanceTransformationPort(SerializationInfo info, StreamingContext context)
        {
            // Reads the same keys GetObjectData writes. A missing or mistyped entry is logged and
            // rethrown, so construction fails instead of yielding a partly filled port; Parent
            // stays null on this path.
            try
            {
                this.port = (ObneTec.MTEnum.PortNumberEnum)info.GetValue("PortNum", typeof(ObneTec.MTEnum.PortNumberEnum));

                this.resistive = info.GetDouble("Resistive");
                this.reactive = info.GetDouble("Reactive");

            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in serialization of ImpedanceTransformationPort.", e);
                throw;
            }

        }
        #endregion


        #region Serialization Member
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("PortNum", this.port);
                info.AddValue("Resistive", this.resistive);
                info.AddValue("Reactive", this.reactive);

            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of ImpedanceTransformationPort", e);
                throw;
            }

        } 
        #endregion

       
        /// <summary>
        /// Both parts are taken as given, skipping the validators and the parent call, so callers
        /// must supply in-range values themselves.
        /// </summary>
        internal void Initialize(double resistive, double reactive)
        {
            this.resistive = resistive;
            this.reactive = reactive;
        }

        internal void SetToDefault()
        {
            this.resistive = 50;
            this.reactive = 0;
        }

        #region Internal Properities
        internal Validator<double> ResistiveValidator
        {
            get { return resistiveValidator; }
            set { resistiveValidator = value; }
        }

        internal Validator<double> ReactiveValidator
        {
            get { return reactiveValidator; }
            set { reactiveValidator = value; }
        }

        internal ImpedanceTransformation Parent
        {
            get { return parent; }
            set { this.parent = value; }
        }
        #endregion Internal Properities

        #region Public Properities

        public ObneTec.MTEnum.PortNumberEnum Port
        {
            get { return port; }
            internal set { this.port = value; }
        }

        public double Resistive
        {
            get { return resistive; }
            set
            {
                // oldValue starts as the current value and is passed by ref, so whatever the
                // validator leaves in it becomes the stored value; if Validate throws before
                // changing it, the field keeps its previous value.
                double oldValue = resistive;

                try
                {
                    ResistiveValidator.Validate(value, ref oldValue);
                }
                catch (ObneTec.VNAException.VNAArgumentException e)
                {
                    throw e;
                }
                finally
                {
                    // This runs whether or not validation threw, so the parent is notified with
                    // the stored value even after a rejected input. Parent must be non-null here
                    // or the setter fails.
                    if (this.resistive != oldValue)
                        this.resistive = oldValue;

                    this.Parent.SetResistiveChange(resistive, port);
                }
            }
        }

        public double Reactive
        {
            get { return reactive; }
            set
            {
                double oldValue = reactive;

                try
                {
                    ReactiveValidator.Validate(value, ref oldValue);
                }
                catch (ObneTec.VNAException.VNAArgumentException e)
                {
                    throw e;
                }
                finally
                {
                    // This follows the same sequence as Resistive: the finally block commits
                    // oldValue and calls SetReactiveChange even when the validator rejected the
                    // value.
                    if (this.reactive != oldValue)
                        this.reactive = oldValue;

                    this.Parent.SetReactiveChange(reactive, port);
                }
            }
        }
        #endregion Public Properities
    }
}
