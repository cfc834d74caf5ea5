/*
 * Describes the allowed range for a request parameter: hard and soft bounds, a step size, the
 * action flag to raise when the parameter changes, and a default and current value. The generic
 * ValidationSpec checks once per element type that T is serializable. It writes its state into a
 * SerializationInfo under fixed names and reads the same names back in a private constructor.
 * FreqValidationSpec fixes T to double, and its Min and Max setters move the opposite bound one
 * step past the new value when the two cross. SegFreqValidationSpec carries only a single value.
 */
using System;
using System.Runtime.Serialization;

#pragma warning disable 1591

namespace VallaLio.Impl.Validation
{
    /// <summary>
    /// Validation object used to determine if Client Request passes parameter specific invariants
    /// </summary>
    /// <typeparam name="T">Data type of limit</typeparam>
    [Serializable]
    internal class ValidationSpec<T> : ISerializable
    {
        //IMmax and min values that are possible to achieve
        //treated as hard limits
        //maxTS and minTS are soft limits that check:
        //min <= minTS <= max
        //min <= maxTS <= max
        private T max;
        private T min;
        /// <summary>
        /// Set only through MaxTS and MinTS.
        /// </summary>
        private T maxTS;
        private T minTS;
        /// <summary>
        /// Stays default(T), which is 0 for double, when a constructor without a step size is used;
        /// this changes how FreqValidationSpec repairs crossed bounds.
        /// </summary>
        private T stepSize;
        private ActionClass.ActionBitField.Flag actionNeeded;  //If param changes due to this change what action should be taken
        /// <summary>
        /// Set only through its property, while val can also come from the four-argument
        /// constructor; deserialization restores both.
        /// </summary>
        private T defaultVal;
        private T val;

        public T Val
        {
            get { return val; }
            set { val = value; }
        }

        public T DefaultVal
        {
            get { return defaultVal; }
            set { defaultVal = value; }
        }

        internal ActionClass.ActionBitField.Flag ActionNeeded
        {
            get { return actionNeeded; }
            set { actionNeeded = value; }
        }

        static ValidationSpec()
        {
            // Runs once for each closed type such as ValidationSpec<double>; its exception reaches
            // callers wrapped in TypeInitializationException, and that type then stays unusable.
            ConstrainType(typeof(T));
        }

        private static void ConstrainType(Type type)
        {
            // True for types marked [Serializable], which includes primitives such as double and
            // int.
            bool serializable = type.IsSerializable;
            if (!serializable)
            {
                var err = "The type " + type + " is not serializable";
                throw new InvalidOperationException(err);
            }
        }

        public ValidationSpec(T min, T max)
        {
            // The constructors assign fields directly rather than through the virtual Max and Min,
            // so FreqValidationSpec's crossing repair does not run here, and a min above max is
            // kept as given.
            this.max = max;
            this.min = min;
            this.actionNeeded = ActionClass.ActionBitField.Flag.Clear;
        }

        public ValidationSpec(T min, T max, ActionClass.ActionBitField.Flag action)
        {
            this.max = max;
            this.min = min;
            this.actionNeeded = action;
        }

        public ValidationSpec(T min, T max, ActionClass.ActionBitField.Flag action, T val)
        {
            this.max = max;
            this.min = min;
            this.actionNeeded = action;
            this.val = val;
        }

        public ValidationSpec(T min, T max, T stepSize)
        {
            this.max = max;
            this.min = min;
            this.stepSize = stepSize;
            this.actionNeeded = ActionClass.ActionBitField.Flag.Clear;
        }

        public ValidationSpec(T min, T max, T stepSize, ActionClass.ActionBitField.Flag action)
        {
            this.max = max;
            this.min = min;
            this.stepSize = stepSize;
            this.actionNeeded = action;
        }

        public virtual T Max
        {
            get { return max; }
            set { max = value; }
        }

        public virtual T Min
        {
            get { return min; }
            set { min = value; }
        }

        public virtual T MaxTS
        {
            get { return maxTS; }
            set { maxTS = value; }
        }

        public virtual T MinTS
        {
            get { return minTS; }
            set { minTS = value; }
        }

        public T StepSize
        {
            get { return stepSize; }
            set { stepSize = value; }
        }

        //Need serializable class to serialize data and put it over net remoting
        //NOTE: in order to serialize a generic class, the info object needs to know ALL types of the parameters that the Get and Set use.  You cannot assume that <T> will be known to 
        //      the serializer at run time (bummer)
        private ValidationSpec(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // Each read names typeof(T) explicitly and uses the same key as GetObjectData; a
                // missing key throws SerializationException, which is logged and rethrown.
                this.max = (T)info.GetValue("Max", typeof(T));
                this.min = (T)info.GetValue("Min", typeof(T));
                this.stepSize = (T)info.GetValue("StepSize", typeof(T));
                this.actionNeeded = (ActionClass.ActionBitField.Flag)info.GetValue("ActionNeeded", typeof(ActionClass.ActionBitField.Flag));
                this.defaultVal = (T)info.GetValue("DefaultVal", typeof(T));
                this.val = (T)info.GetValue("Val", typeof(T));
            }

            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog(e.Message);
                throw;
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Six entries are written, and the soft limits are not among them, so a restored
            // object has default(T) for maxTS and minTS.
            info.AddValue("Max", max);
            info.AddValue("Min", min);
            info.AddValue("StepSize", stepSize);
            info.AddValue("ActionNeeded", actionNeeded);
            info.AddValue("DefaultVal", defaultVal);
            info.AddValue("Val", val);
        }

    }

    [Serializable]
    internal class FreqValidationSpec : ValidationSpec<double>
    {
        public FreqValidationSpec(double min, double max)
            : base(min, max)
        {
        }

        public FreqValidationSpec(double min, double max, ActionClass.ActionBitField.Flag action)
            : base(min, max, action)
        {
        }

        public FreqValidationSpec(double min, double max, double stepSize, ActionClass.ActionBitField.Flag action)
            : base(min, max, stepSize, action)
        {
        }

        /// <summary>
        /// A private base constructor cannot be reached from a derived class, so this one rebuilds
        /// the state through the public base constructor, whose argument order is min, max,
        /// stepSize, action.
        /// </summary>
        private FreqValidationSpec(SerializationInfo info, StreamingContext context)
            : base(info.GetDouble("Min"), info.GetDouble("Max"), info.GetDouble("StepSize"),
                   (ActionClass.ActionBitField.Flag)info.GetValue("ActionNeeded", typeof(ActionClass.ActionBitField.Flag)))
        {
            // The base constructor does not take these two values, so they are restored afterwards
            // through the properties.
            DefaultVal = info.GetDouble("DefaultVal");
            Val = info.GetDouble("Val");
        }

        public override double Max
        {
            get
            {
                return base.Max;
            }
            set
            {
                base.Max = value;
                // Example: with Min 100 and StepSize 5, setting Max to 90 makes Min 85; with
                // StepSize 0, Min becomes equal to the new Max.
                if (base.Max < base.Min)
                {
                    base.Min = base.Max - this.StepSize;
                }
            }
        }

        public override double Min
        {
            get
            {
                return base.Min;
            }
            set
            {
                base.Min = value;
                // Example: with Max 90 and StepSize 5, setting Min to 100 makes Max 105; the
                // repair writes base.Max, so it does not re-enter the overridden Max setter.
                if (base.Min > base.Max)
                {
                    base.Max = base.Min + this.StepSize;
                }
            }
        }
    }

    /// <summary>
    /// Class controls frequency sanity check for segmented limits
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Serializable()]
    internal class SegFreqValidationSpec<T>
    {
        private T val;
        public T Val
        {
            get { return val; }
            set { val = value; }
        }

        /// <summary>
        /// The value is stored as given; this class does not check it against any limits.
        /// </summary>
        public SegFreqValidationSpec(T val)
        {
            this.val = val;
        }
        
    }
}
