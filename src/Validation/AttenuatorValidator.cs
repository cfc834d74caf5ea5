/*
 * Checks integer attenuator settings against an inclusive range and then settles on a usable
 * value. Validate lets the range exception from Compare propagate, but its finally block always
 * works out a result: out-of-range values are clamped to Min or Max, multiples of 10 are kept, and
 * other in-range values snap to the nearest multiple of 10. The result is also written into the
 * spec's Val, so the caller gets the corrected value even when an exception is thrown.
 */
namespace VallaLio.Impl.Validation
{
    using System;
    using ObneTec.VNAException;

    /// <summary>
    /// 
    /// </summary>
    [Serializable()]
    internal class AttenuatorValidator : RangeValidator<Int32>
    {
        /// <summary>
        /// 
        /// </summary>
        public AttenuatorValidator(ValidationSpec<Int32> validationSpec) : base(validationSpec)
        {
        }

        /// <summary>
        /// 
        /// </summary>
        public override void Compare(Int32 val, Int32 max, Int32 min)
        {
            // check if value is off the limits.
            if (val.CompareTo(max) > 0 || val.CompareTo(min) < 0)
            {
                // Bounds are inclusive, so values equal to Min or Max pass.
                throw new VNAArgumentException(ExceptionEnum.GenRangeError, "Out of Range", "Attenuator out of range Value in: " + val.ToString());
            }
        }

        /// <summary>
        /// 
        /// </summary>
        private bool IsDivisibleBy10(Int32 intValue)
        {
            // Zero and negative multiples also count, for example -10 % 10 == 0.
            if (intValue % 10 == 0)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// 
        /// </summary>
        private Int32 GetClosestAttenuation(Int32 atten)
        {
            // Rounds 0..70 to the nearest multiple of 10, with a remainder of 5 rounding down: 25
            // gives 20, 26 gives 30 and 65 gives 60. Values outside 0..70 come back unchanged.
            Int32 newAtten = atten;
            Int32 boundry = 5;

            if (atten >= 0 && atten <= 10)
            {
                if (atten > boundry)
                {
                    newAtten = 10;
                }
                else
                {
                    newAtten = 0;
                }
            }

            else if (atten >= 10 && atten <= 20)
            {
                if (atten > (10 + boundry))
                {
                    newAtten = 20;
                }
                else
                {
                    newAtten = 10;
                }
            }
            else if (atten >= 20 && atten <= 30)
            {
                if (atten > (20 + boundry))
                {
                    newAtten = 30;
                }
                else
                {
                    newAtten = 20;
                }
            }
            else if (atten >= 30 && atten <= 40)
            {
                if (atten > (30 + boundry))
                {
                    newAtten = 40;
                }
                else
                {
                    newAtten = 30;
                }
            }
            else if (atten >= 40 && atten <= 50)
            {
                if (atten > (40 + boundry))
                {
                    newAtten = 50;
                }
                else
                {
                    newAtten = 40;
                }
            }
            else if (atten >= 50 && atten <= 60)
            {
                if (atten > (50 + boundry))
                {
                    newAtten = 60;
                }
                else
                {
                    newAtten = 50;
                }
            }
            else if (atten >= 60 && atten <= 70)
            {
                if (atten > (60 + boundry))
                {
                    newAtten = 70;
                }
                else
                {
                    newAtten = 60;
                }
            }
            return newAtten;
        }

        /// <summary>
        ///         
        /// </summary>
        public override void Validate(Int32 newValue, ref Int32 result)
        {
            try
            {
                this.Compare(newValue, this.valSpec.Max, this.valSpec.Min);
            }
            finally
            {
                // Runs even after Compare throws. Example with Min 0 and Max 70: 85 throws and the
                // result is 70; 34 passes and becomes 30; 40 stays 40.
                if (newValue < this.valSpec.Min)
                {
                    result = this.valSpec.Min;
                }
                else if (newValue > this.valSpec.Max)
                {
                    result = this.valSpec.Max;
                }
                else if (this.IsDivisibleBy10(newValue))
                {
                    result = newValue;
                }
                else
                {
                    result = this.GetClosestAttenuation(newValue);
                }

                 
                 // Keeps the spec's current value in step with the result handed back.
                 this.valSpec.Val = result;
            }
        }
    }
}
