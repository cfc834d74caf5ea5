/*
 * Range checks for typed settings. Each validator holds a ValidationSpec with normal limits (Min,
 * Max) and troubleshooting limits (MinTS, MaxTS). Validate throws VNAArgumentException for an
 * out-of-range value, but a finally block still writes a clamped value to result and to the spec's
 * Val, so the caller gets both the error and a usable value. RangeValidator handles any comparable
 * type, while the PowerValidator family works on floats for one port and, for start and stop
 * power, also keeps the two at least 1 apart using the port power object reached through
 * ChannelObjects.
 */
#region using
using System;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.VNAException;
using System.Runtime.Serialization;
#endregion

namespace VallaLio.Impl.Validation
{
    /// <summary>
    /// Base for all validators: carries the spec, the troubleshooting flag and the channel objects
    /// that derived checks read.
    /// </summary>
    [Serializable]
    internal abstract class Validator<T> : ISerializable where T : IComparable
    {
        /// <summary>
        /// Implementations receive the proposed value and set result to the value that should
        /// actually be applied.
        /// </summary>
        public abstract void Validate(T newValue, ref T result);
        IIApplicationAccessPoint channelObjects;
        protected ValidationSpec<T> valSpec;
        /// <summary>
        /// Selects the MinTS/MaxTS limits in RangeValidator; the PowerValidator checks use Min and
        /// Max regardless of it.
        /// </summary>
        bool isTSMode;

        /// <summary>
        /// GET/SET the NIVNA Model running this application
        /// </summary>
        public NIVNAModel NIVNAModel
        {
            get { return m_NIVNAModel; }
            set { m_NIVNAModel = value; }

        }
        /// <summary>
        /// HATSMetaSystem until a caller assigns another model.
        /// </summary>
        NIVNAModel m_NIVNAModel = NIVNAModel.HATSMetaSystem;

        public Validator(ValidationSpec<T> validationSpec)
        {
            valSpec = validationSpec;
        }

        /// <summary>
        /// Leaves valSpec null, so ValidationSpec must be set before Validate, or the limit reads
        /// throw NullReferenceException.
        /// </summary>
        public Validator()
        {
            valSpec = null;
        }

        public virtual IIApplicationAccessPoint ChannelObjects
        {
            get
            {
                return channelObjects;
            }
            set
            {
                channelObjects = value;
            }

        }

        public ValidationSpec<T> ValidationSpec
        {
            get { return valSpec; }
            set { valSpec = value; }
        }
        public bool IsTroubleshootingMode
        {
            get { return isTSMode; }
            set { isTSMode = value; }
        }

        /// <summary>
        /// Restores only the spec stored under "ValSpec"; a read failure is logged and rethrown.
        /// </summary>
        private Validator(SerializationInfo info, StreamingContext context)
        {
            try
            {
                valSpec = (ValidationSpec<T>)info.GetValue("ValSpec", typeof(ValidationSpec<T>));
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog(e.Message);
                throw;
            }
        }


        /// <summary>
        /// Writes only the spec, so ChannelObjects, the troubleshooting flag and the model are not
        /// part of the serialized state.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ValSpec", valSpec);
        }
    }

    [Serializable]
    internal abstract class PowerValidator : Validator<float>
    {
        public abstract void DependencyCheck(float newValue, ref float result);
        /// <summary>
        /// Cached from ChannelObjects for this validator's port; the start and stop checks read it,
        /// so ChannelObjects must be assigned before Validate.
        /// </summary>
        protected IPowerSweepPortPower iPortPower;
        protected PortNumberEnum portNum;

        public PowerValidator(ValidationSpec<float> validationSpec, PortNumberEnum num)
            : base(validationSpec)
        {
            portNum = num;
        }


        public override IIApplicationAccessPoint ChannelObjects
        {
            get
            {
                return base.ChannelObjects;
            }
            set
            {
                base.ChannelObjects = value;
                // The port power object is looked up once, at assignment, by portNum; assigning a
                // null access point throws here.
                IPowerSweepPortPowerCollection collection = ChannelObjects.PowerSweepPortPowerCollection;
                iPortPower = collection[portNum];
            }
        }


        /// <summary>
        /// The range check may throw, but the finally block still runs DependencyCheck, so result
        /// and valSpec.Val are updated before the exception reaches the caller.
        /// </summary>
        public override void Validate(float newValue, ref float result)
        {
            try
            {
                if ((newValue > valSpec.Max) || (newValue < valSpec.Min))
                {
                    throw new VNAArgumentException(ExceptionEnum.OUT_OF_RANGE,
                        "Out of Range", "Invalid Power entered");
                }
            }
            finally
            {
                DependencyCheck(newValue, ref result);
            }
        }
    }

    [Serializable]
    internal class StartPowerValidator : PowerValidator
    {
        public StartPowerValidator(ValidationSpec<float> validationSpec, PortNumberEnum num)
            : base(validationSpec, num) { }


        public override void DependencyCheck(float newValue, ref float result)
        {
            // With Min -40, Max 10 and StopPower 10, a start of 15 gives 9 so it stays below stop;
            // with StopPower 0, 15 gives 10 and an in-range 5 gives -1; a start equal to StopPower
            // is kept. The StopPower tests use exact float equality.
            result = newValue;

            if (newValue > valSpec.Max)
            {
                if (iPortPower.StopPower == valSpec.Max)
                {
                    result = valSpec.Max - 1f;
                }
                else
                {
                    result = valSpec.Max;
                }
            }
            else if (newValue < valSpec.Min)
            {
                if (iPortPower.StopPower == valSpec.Min)
                {
                    result = valSpec.Min + 1f;
                }
                else
                {
                    result = valSpec.Min;
                }
            }
            else if (newValue > iPortPower.StopPower)
            {
                result = iPortPower.StopPower - 1f;
            }
            valSpec.Val = result;
        }
    }

    [Serializable]
    internal class StopPowerValidator : PowerValidator
    {
        public StopPowerValidator(ValidationSpec<float> validationSpec, PortNumberEnum num)
            : base(validationSpec, num)
        {
        }

        /// <summary>
        /// Mirrors the start check from the other side: above Max clamps to Max without looking at
        /// StartPower, below Min becomes Min + 1 only if StartPower sits exactly at Min, and an
        /// in-range value below StartPower becomes StartPower + 1, so a start of -5 turns a stop of
        /// -8 into -4.
        /// </summary>
        public override void DependencyCheck(float newValue, ref float result)
        {
            result = newValue;

            if (newValue > valSpec.Max)
            {
                result = valSpec.Max;
            }
            else if (newValue < valSpec.Min)
            {
                if (iPortPower.StartPower == valSpec.Min)
                {
                    result = valSpec.Min + 1f;
                }
                else
                {
                    result = valSpec.Min;
                }
            }
            else if (newValue < iPortPower.StartPower)
            {
                result = iPortPower.StartPower + 1f;
            }

            valSpec.Val = result;
        }
    }

    [Serializable]
    internal class SpanPowerValidator : PowerValidator
    {
        public SpanPowerValidator(ValidationSpec<float> validationSpec, PortNumberEnum num)
            : base(validationSpec, num)
        {
        }

        /// <summary>
        /// Plain clamp to Min..Max with no port dependency; with Min 0 and Max 50, a value of 60
        /// gives 50 and -3 gives 0.
        /// </summary>
        public override void DependencyCheck(float newValue, ref float result)
        {
            result = newValue;

            if (newValue > valSpec.Max)
            {
                result = valSpec.Max;
            }
            else if (newValue < valSpec.Min)
            {
                result = valSpec.Min;
            }
            valSpec.Val = result;
        }
    }

    [Serializable]
    internal class CenterPowerValidator : PowerValidator
    {
        public CenterPowerValidator(ValidationSpec<float> validationSpec, PortNumberEnum num)
            : base(validationSpec, num)
        {
        }

        /// <summary>
        /// Same plain clamp as the span check; the port power values are not consulted.
        /// </summary>
        public override void DependencyCheck(float newValue, ref float result)
        {
            result = newValue;

            if (newValue > valSpec.Max)
            {
                result = valSpec.Max;
            }
            else if (newValue < valSpec.Min)
            {
                result = valSpec.Min;
            }
            valSpec.Val = result;
        }
    }

    [Serializable]
    internal class RangeValidator<T> : Validator<T> where T : IComparable
    {
        /// <summary>
        /// Runs once per closed type T before first use; a non-serializable T throws here, which
        /// surfaces as TypeInitializationException wherever the type is first touched.
        /// </summary>
        static RangeValidator()
        {
            ConstrainType(typeof(T));
        }
        private static void ConstrainType(Type type)
        {
            bool isSerializable = type.IsSerializable;
            if (!isSerializable)
            {
                string message = "The type " + type + " is not serializable";
                throw new InvalidOperationException(message);
            }
        }

        public RangeValidator(ValidationSpec<T> validationSpec)
            : base(validationSpec)
        {
        }

        /// <summary>
        /// Both bounds are inclusive, so a value equal to max or min passes; derived types can
        /// override this to change the test while keeping the clamping in Validate.
        /// </summary>
        public virtual void Compare(T val, T max, T min)
        {
            if ((val.CompareTo(max) > 0) || (val.CompareTo(min) < 0))
            {
                throw new VNAArgumentException(ExceptionEnum.OUT_OF_RANGE,
                    "Out of Range", "Not Allowed.");
            }
        }

        /// <summary>
        /// The limit set is chosen by IsTroubleshootingMode for both the check and the clamp; with
        /// Min 0, Max 100 and a value of 150, Compare throws, yet the finally block sets result and
        /// Val to 100 before the exception reaches the caller.
        /// </summary>
        public override void Validate(T newValue, ref T result)
        {
            try
            {
                if (IsTroubleshootingMode)
                {
                    Compare(newValue, valSpec.MaxTS, valSpec.MinTS);
                }
                else
                {
                    Compare(newValue, valSpec.Max, valSpec.Min);
                }
            }
            catch (VNAArgumentException vae)
            {
                throw vae;
            }
            finally
            {
                if (IsTroubleshootingMode)
                {
                    if (newValue.CompareTo(valSpec.MaxTS) > 0)
                    {
                        result = valSpec.MaxTS;
                    }
                    else if (newValue.CompareTo(valSpec.MinTS) < 0)
                    {
                        result = valSpec.MinTS;
                    }
                    else
                    {
                        result = newValue;
                    }
                    valSpec.Val = result;
                }
                else
                {
                    if (newValue.CompareTo(valSpec.Max) > 0)
                    {
                        result = valSpec.Max;
                    }
                    else if (newValue.CompareTo(valSpec.Min) < 0)
                    {
                        result = valSpec.Min;
                    }
                    else
                    {
                        result = newValue;
                    }

                    valSpec.Val = result;
                }
            }
        }
    }

    [Serializable]
    internal class StepSizePowerValidator : RangeValidator<float>
    {
        /// <summary>
        /// num is neither passed on nor stored, so this behaves as a plain
        /// RangeValidator&lt;float&gt;, with the same result for every port.
        /// </summary>
        public StepSizePowerValidator(ValidationSpec<float> validationSpec, PortNumberEnum num)
            : base(validationSpec)
        {

        }
    }
    [Serializable]
    internal class PowerOffsetPowerValidator : PowerValidator
    {
        public PowerOffsetPowerValidator(ValidationSpec<float> validationSpec, PortNumberEnum num)
            : base(validationSpec, num)
        {
        }

        /// <summary>
        /// Plain clamp to the spec limits, as in the span check.
        /// </summary>
        public override void DependencyCheck(float newValue, ref float result)
        {
            result = newValue;

            if (newValue > valSpec.Max)
            {
                result = valSpec.Max;
            }
            else if (newValue < valSpec.Min)
            {
                result = valSpec.Min;
            }
            valSpec.Val = result;
        }
    }

    [Serializable]
    internal class PSetPowerValidator : PowerValidator
    {
        public PSetPowerValidator(ValidationSpec<float> validationSpec, PortNumberEnum num)
            : base(validationSpec, num)
        {
        }

        /// <summary>
        /// Plain clamp to the spec limits, as in the span check.
        /// </summary>
        public override void DependencyCheck(float newValue, ref float result)
        {
            result = newValue;

            if (newValue > valSpec.Max)
            {
                result = valSpec.Max;
            }
            else if (newValue < valSpec.Min)
            {
                result = valSpec.Min;
            }
            valSpec.Val = result;
        }
    }

    [Serializable]
    internal class SinglePowerValidator : PowerValidator
    {
        public SinglePowerValidator(ValidationSpec<float> validationSpec, PortNumberEnum num)
            : base(validationSpec, num)
        {
        }

        /// <summary>
        /// Plain clamp to the spec limits, as in the span check.
        /// </summary>
        public override void DependencyCheck(float newValue, ref float result)
        {
            result = newValue;

            if (newValue > valSpec.Max)
            {
                result = valSpec.Max;
            }
            else if (newValue < valSpec.Min)
            {
                result = valSpec.Min;
            }
            valSpec.Val = result;
        }
    }
}
