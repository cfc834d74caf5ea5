/*
 * Holds a graph's scale settings as two parallel sets, upper and lower, each made of a reference
 * line, a reference value and a resolution. Validated property setters hand the current value by
 * ref to an externally assigned Validator and then apply whatever that local holds afterwards.
 * When the group derived from the graph type is LogMagToAll, upper changes made through those
 * setters are copied into the lower set. The object serializes itself by hand as six named
 * entries, and the private constructor reads the same names back. The validator properties must be
 * assigned before any validated setter or SetMaxRefLineValidator is called.
 */
using System;

using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Xml.Serialization;

using VallaLio.Impl.Validation;
using ObneTec;

namespace VallaLio.Impl
{
    [Serializable]
    internal class ScaleFactor : IScaleFactor, ISerializable, IDisposable
    {
        bool disposed = false;

        #region IDisposable Members

        /// <summary>
        /// Calls Dispose(true) and then suppresses finalization, so a disposed instance is not
        /// finalized later.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only flips the disposed flag; the disposing branch holds no work.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                }
            }
            disposed = true;

        }

        #endregion


        // This constructor is required for de-serialization during "Open"
        private ScaleFactor(SerializationInfo info, StreamingContext context)
        {
            // Only the six scale values are read, so type and group keep their enum defaults and
            // every validator stays null after deserialization. The entry names must match those
            // written in GetObjectData.
            try
            {
                refLine = info.GetInt32("UpperRefLine");
                refValue = (float)info.GetSingle("UpperRefValue");
                resolution = info.GetSingle("UpperResolution");
                lowerRefLine = info.GetInt32("LowerRefLine");
                lowerRefValue = (float)info.GetSingle("LowerRefValue");
                lowerResolution = info.GetSingle("LowerResolution");
            }
            catch (Exception e)
            {
                // Logs the failure and rethrows, so the deserializer still sees the error.
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of ScaleFactor.", e);
                throw e;
            }
        }

        /// <summary>
        /// Writes exactly the six entries the deserialization constructor reads; renaming one here
        /// without changing it there breaks reading saved data.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("UpperRefLine", refLine);
                info.AddValue("UpperRefValue", refValue);
                info.AddValue("UpperResolution", resolution);
                info.AddValue("LowerRefLine", lowerRefLine);
                info.AddValue("LowerRefValue", lowerRefValue);
                info.AddValue("LowerResolution", lowerResolution);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of Scaling.", e);
                throw e;
            }
        }

        /// <summary>
        /// Copies all six values through the IScaleFactor getters, with no validation and no
        /// mirroring. Type, group and validators are not copied. An exception is logged and
        /// swallowed, so fields assigned before the failing getter keep their new values.
        /// </summary>
        internal void InitializeFromClone(IScaleFactor clone)
        {
            try
            {
                this.refValue = clone.ReferenceValue;
                this.refLine = clone.ReferenceLine;
                this.resolution = clone.Resolution;
                this.lowerResolution = clone.LowerResolution;
                this.lowerRefLine = clone.LowerReferenceLine;
                this.lowerRefValue = clone.LowerReferenceValue;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of ScaleFactor.", e);
            }

        }

        internal void SetToDefault()
        {
            try
            {
                refLine = 5;
                resolution = 10.0f;
                refValue = 0.0f;

                lowerRefLine = 5;
                lowerResolution = 10.0f;
                lowerRefValue = 0.0f;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetToDefault of ScaleFactor.", e);
            }
        }

        /// <summary>
        /// Sets the upper validator's maximum and clamps refLine to it; for example refLine 8 with
        /// max 6 becomes 6. In LogMagToAll, lowerRefLine is set to max only when refLine needed
        /// clamping. In DualLogMagScaling, the lower validator gets the same maximum and
        /// lowerRefLine is clamped on its own.
        /// </summary>
        internal void SetMaxRefLineValidator(int max)
        {
            this.RefLineValidator.ValidationSpec.Max = max;
            if (refLine > max)
            {
                refLine = max;
                if (group == MTEnum.GraphTypeGroup.LogMagToAll)
                    lowerRefLine = max;
            }
            if (group == MTEnum.GraphTypeGroup.DualLogMagScaling)
            {
                this.LowerRefLineValidator.ValidationSpec.Max = max;
                if (lowerRefLine > max)
                    lowerRefLine = max;
            }
        }

        /// <summary>
        /// type is fixed by the public constructor, and group is derived from it once; group
        /// decides whether upper edits are mirrored into the lower fields.
        /// </summary>
        MTEnum.GraphTypeEnum type;
        MTEnum.GraphTypeGroup group;

        private float refValue;
        private float resolution = 10.0f;
        private int refLine = 5;

        private float lowerRefValue;
        private float lowerResolution = 10.0f;
        private int lowerRefLine = 5;

        /// <summary>
        /// Null until assigned through the properties below; each validated setter dereferences its
        /// validator.
        /// </summary>
        private Validator<float> refValueValidator;
        private Validator<float> resolutionValidator;
        private Validator<int> refLineValidator;

        private Validator<float> lowerRefValueValidator;
        private Validator<float> lowerResolutionValidator;
        private Validator<int> lowerRefLineValidator;

        internal Validator<float> RefValueValidator
        {
            get { return refValueValidator; }
            set { refValueValidator = value; }
        }
        internal Validator<float> ResolutionValidator
        {
            get { return resolutionValidator; }
            set { resolutionValidator = value; }
        }
        internal Validator<int> RefLineValidator
        {
            get { return refLineValidator; }
            set { refLineValidator = value; }
        }
        internal Validator<float> LowerRefValueValidator
        {
            get { return lowerRefValueValidator; }
            set { lowerRefValueValidator = value; }
        }
        internal Validator<float> LowerResolutionValidator
        {
            get { return lowerResolutionValidator; }
            set { lowerResolutionValidator = value; }
        }
        internal Validator<int> LowerRefLineValidator
        {
            get { return lowerRefLineValidator; }
            set { lowerRefLineValidator = value; }
        }
        #region IScaleFactor Members


        /// <summary>
        /// Bypasses the validators and does not mirror into the lower set, even in LogMagToAll.
        /// </summary>
        public void SetUpperScaleFactors(int refLine, float resol, float refVal)
        {
            this.refValue = refVal;
            this.refLine = refLine;
            this.resolution = resol;
        }

        public void SetLowerScaleFactors(int refLine, float resol, float refVal)
        {
            this.lowerRefValue = refVal;
            this.lowerRefLine = refLine;
            this.lowerResolution = resol;  
        }

        /// <summary>
        /// Skips both validation and the LogMagToAll mirroring done by the ReferenceLine setter.
        /// </summary>
        public void SetRefLineWithoutValidating(int refLine)
        {
            this.refLine = refLine;
        }

        public int ReferenceLine
        {
            get
            {
                return this.refLine;
            }

            set
            {
                // prevVal starts as the current value and is passed by ref, so the validator
                // decides through it what value ends up applied.
                int prevVal = this.refLine;
                try
                {
                    this.RefLineValidator.Validate(value, ref prevVal);
                }
                catch (VNAException.VNAArgumentException e)
                {
                    throw e;
                }
                finally
                {
                    // Set refLine equal to prevVal if validation passed 
                    if (this.refLine != prevVal)
                    {
                        this.refLine = prevVal; // Changes refLine only if new value is valid

                        if (group == MTEnum.GraphTypeGroup.LogMagToAll)
                            this.lowerRefLine = prevVal;
                    }
                }
            }
        }

        public void SetLowerRefLineWithoutValidating(int refLine)
        {
            this.lowerRefLine = refLine;
        }

        public int LowerReferenceLine
        {
            get
            {
                return this.lowerRefLine;
            }

            set
            {
                // Same pattern as ReferenceLine, but a change here never flows back into the upper
                // set.
                int prevVal = this.lowerRefLine;
                try
                {
                    this.LowerRefLineValidator.Validate(value, ref prevVal);
                }
                catch (VNAException.VNAArgumentException e)
                {
                    throw e;
                }
                finally
                {
                    // Set lowerRefLine equal to prevVal if validation passed 
                    if (this.lowerRefLine != prevVal)
                    {
                        this.lowerRefLine = prevVal; // Changes lowerRefLine only if new value is valid
                    }
                }
            }
        }

        /// <summary>
        /// Skips validation and LogMagToAll mirroring.
        /// </summary>
        public void SetResolutionWithoutValidating(float val)
        {
            this.resolution = val;
        }

        public float Resolution
        {
            get
            {
                return this.resolution;
            }

            set
            {
                // prevVal goes to the validator by ref; the finally block below applies whatever
                // it holds afterwards.
                float prevVal = this.resolution;
                try
                {
                    this.ResolutionValidator.Validate((float)value, ref prevVal);
                }
                catch (VNAException.VNAArgumentException e)
                {
                    throw e;
                }
                finally
                {
                    // Set resolution equal to prevVal if validation passed 
                    if (this.resolution != prevVal)
                    {
                        this.resolution = (float)prevVal; // Changes resolution only if new value is valid

                        if (group == MTEnum.GraphTypeGroup.LogMagToAll)
                            this.lowerResolution = prevVal;
                    }
                }
            }
        }

        public void SetLowerResolutionWithoutValidating(float val)
        {
            this.lowerResolution = val;
        }

        public float LowerResolution
        {
            get
            {
                return this.lowerResolution;
            }

            set
            {
                // Lower resolution follows the same validate-then-apply pattern but is never
                // mirrored upward.
                float prevVal = this.lowerResolution;
                try
                {
                    this.LowerResolutionValidator.Validate((float)value, ref prevVal);
                }
                catch (VNAException.VNAArgumentException e)
                {
                    throw e;
                }
                finally
                {
                    // Set resolution equal to prevVal if validation passed 
                    if (this.lowerResolution != prevVal)
                    {
                        this.lowerResolution = prevVal; // Changes resolution only if new value is valid
                    }
                }
            }
        }

        /// <summary>
        /// Sets the upper reference value directly, without validation or mirroring.
        /// </summary>
        public void SetRefLevelWithoutValidating(float val)
        {
            this.refValue = val;
        }

        public float ReferenceValue
        {
            get
            {
                return this.refValue;
            }

            set
            {
                // The validator receives the current value by ref, and the finally block applies
                // the result even if Validate throws.
                float prevVal = this.refValue;
                try
                {
                    this.RefValueValidator.Validate((float)value, ref prevVal);
                }
                catch (VNAException.VNAArgumentException e)
                {
                    throw e;
                }
                finally
                {
                    // Set refValue equal to prevVal if validation passed 
                    if (this.refValue != prevVal)
                    {
                        this.refValue = (float)prevVal; // Changes refValue only if new value is valid

                        // Keeps the lower reference value equal to the upper one for LogMagToAll
                        // graphs.
                        if (group == MTEnum.GraphTypeGroup.LogMagToAll)
                            this.lowerRefValue = prevVal;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the lower reference value directly, with no validation.
        /// </summary>
        public void SetLowerRefLevelWithoutValidating(float val)
        {
            this.lowerRefValue = val;
        }

        public float LowerReferenceValue
        {
            get
            {
                return this.lowerRefValue;
            }

            set
            {
                // Same by-ref validation as ReferenceValue; changes stay in the lower set only.
                float prevVal = this.lowerRefValue;
                try
                {
                    this.LowerRefValueValidator.Validate((float)value, ref prevVal);
                }
                catch (VNAException.VNAArgumentException e)
                {
                    throw e;
                }
                finally
                {
                    // Set lowerRefValue equal to prevVal if validation passed 
                    if (this.lowerRefValue != prevVal)
                    {
                        this.lowerRefValue = (float)prevVal; // Changes lowerRefValue only if new value is valid
                    }
                }
            }
        }
#endregion

        /// <summary>
        /// Sets the defaults explicitly and computes group once from the graph type; nothing else
        /// changes group. Validators stay null until assigned by the caller.
        /// </summary>
        public ScaleFactor(MTEnum.GraphTypeEnum type)
        {
            this.refLine = 5;
            this.resolution = 10.0f;
            this.refValue = 0.0f;

            this.lowerRefLine = 5;
            this.lowerResolution = 10.0f;
            this.lowerRefValue = 0.0f;

            this.type = type;
            group = HelperFunctions.GetGraphTypeGroup(type);
        }
    }
}
