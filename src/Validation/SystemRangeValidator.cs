using System;
using ObneTec.VNAException;

namespace VallaLio.Impl.Validation
{
    /// <summary>
    /// Checks a value against the Min and Max of a ValidationSpec and clamps it into that range,
    /// writing the clamped value back to the spec.
    /// </summary>
    [Serializable]
    internal class SystemRangeValidator<T> where T : System.IComparable
    {
        protected ValidationSpec<T> valSpec;
        #region Constructor

        public SystemRangeValidator(ValidationSpec<T> validationSpec) 
        {
            this.valSpec = validationSpec;
        }
 
        #endregion

        //#################################################
        #region puplic Compare

        /// <summary>
        /// Compare two values. This compare function only depends on CompareTo generic type function.
        /// </summary>
        /// <param name="val">value to be compared</param>
        /// <param name="max">maximum value</param>
        /// <param name="min">minmum value</param>
        public void Compare(T val, T max, T min)
        {
            // Both bounds are inclusive: a value equal to max or min passes. Ordering comes only
            // from CompareTo, so T must compare consistently with the spec's limits.
            if (val.CompareTo(max) > 0 || val.CompareTo(min) < 0)
            {
                throw new VNAArgumentException(ExceptionEnum.OUT_OF_RANGE ,"Out of Range", "SystemRangeValidator");
            }
        }

        #endregion

        #region IValidatable Member

        /// <summary>
        /// This Operation will always validate the value by comparing it 
        /// to the max and min value set at its validation spec. 
        /// 
        /// -if new value is within the max and min value of the spec then it will be returned as is and set to the validation spec.Val
        /// -if new value exceed the max it will clamped to the spec.Max value and the spac.Max value will be returned within the result variable 
        ///  and set to the validation spec.Val
        /// -if new value exceed the min it will clamped to the spec.Min value and the spac.Min value will be returned within the result variable 
        ///  and set to the validation spec.Val
        /// </summary>
        /// <param name="newValue"> value to be compared against the max and min validation limits for this channel</param>
        /// <param name="result"> validation reult (e.g.the limited/clamped value if newValue exceeds the max or min, or newValue gets copied if it is within the limits.</param>                                            
        public void Validate( T newValue,  ref T result) 
        {
            // An out-of-range value still gets clamped, because the finally block runs before the
            // exception leaves. The caller receives the exception and a result already set to the
            // limit.
            try
            {
                this.Compare(newValue, this.valSpec.Max, this.valSpec.Min);
            }
            catch (VNAArgumentException vEx)
            {
                throw vEx; 
            }
            finally
            {
                // Example with Min 0 and Max 10: a newValue of 15 gives a result of 10, -3 gives
                // 0, and 7 gives 7. The spec's Val is updated in every case, including when an
                // exception is thrown.
                if (newValue.CompareTo(this.valSpec.Max) > 0)
                {
                    result = this.valSpec.Max;
                }
                else if (newValue.CompareTo(this.valSpec.Min) < 0)
                {
                    result = this.valSpec.Min;
                }
                else
                {
                    result = newValue;
                }

                this.valSpec.Val = result;
            }
        }

        public ValidationSpec<T> ValidationSpec
        {
            get
            {
                return this.valSpec;
            }
            set
            {
                this.valSpec = value;
            }
        }

        #endregion

    }
}
