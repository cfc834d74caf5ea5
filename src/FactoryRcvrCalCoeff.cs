using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace VallaLio.Impl
{
    /// <summary>
    /// This class contains factory calibration coefficients for a given attenuator step.
    /// </summary>
    [Serializable()]
    class FactoryRcvrCalCoeff : ObneTec.IFactoryRcvrCalCoeff, System.Runtime.Serialization.ISerializable
    {

        #region Private Members
        /// <summary>
        /// One attenuator step: the coefficient values across frequency and the source power they
        /// were measured at.
        /// </summary>
        ObneTec.MTEnum.AttenuationSteps step;
        List<float> coeffList;
        float pwrUsed;
        #endregion
        #region Constructor
        internal FactoryRcvrCalCoeff(ObneTec.MTEnum.AttenuationSteps step)
        {
            this.step = step;
            coeffList =  new List<float>();
            // Zero until SetupCoeffList, InitializeFromClone or deserialization sets it.
            pwrUsed = 0.0f;
        }

        internal void CleanUp()
        {
            coeffList = null;
        }

        /// <summary>
        /// Initialize a new <see cref="instance"/> of FactoryRcvrCalCoeff from <see cref="SerializationInfo"/>
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected FactoryRcvrCalCoeff(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                try
                {
                    // Any failure leaves the remaining fields at their defaults without logging,
                    // since the inner catch swallows it before the outer one can log.
                    step = ((ObneTec.MTEnum.AttenuationSteps)(info.GetValue("Step", typeof(ObneTec.MTEnum.AttenuationSteps))));
                    coeffList =((List<float>)(info.GetValue("CoeffList", typeof(List<float>))));
                    pwrUsed = info.GetSingle("PwrUsed");
                }
                catch (System.Exception)
                {
                }
            }
            catch (System.Exception exceptionObj)
            {
                MtELWrapper.WriteErrorToEventLog("error in Serialization of FactoryRcvrCalCoeff.", exceptionObj);
            }
        }
        /// <summary>
        /// Populates a serialization with all the data needed to recreate an instance of this instance of FactoryRcvrCalCoeff
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                try
                {
                    info.AddValue("Step", step);
                    info.AddValue("CoeffList", coeffList);
                    info.AddValue("PwrUsed", pwrUsed);
                }
                catch (System.Exception)
                {
                }
            }
            catch (System.Exception exceptionObj)
            {
                MtELWrapper.WriteErrorToEventLog("error in GetObjectData of FactoryRcvrCalCoeffCollection", exceptionObj);
            }
        }

        #endregion

        #region Interface Functions

        /// <summary>
        /// Initialize this instance from clone.
        /// </summary>
        internal void InitializeFromClone(ObneTec.IFactoryRcvrCalCoeff clone)
        {
            try
            {
                step = clone.AttenuatorStep;
                pwrUsed = clone.CalEffPwrUsed;
                // Copies into the existing list instead of taking the clone's instance, so this
                // object keeps its own list.
                VallaLio.Impl.ActionClass.ActionHelper.CopyList(coeffList, clone.CalCoeffList);


            }
            catch (System.Exception exceptionObj)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of FactoryRcvrCalCoeffCollection.", exceptionObj);
            }
        }

        /// <summary>
        /// Default Settings
        /// </summary>
        internal void DefaultSetup()
        {
        }
#endregion

        /// <summary>
        /// Returns the current attenuator step
        /// </summary>
        public ObneTec.MTEnum.AttenuationSteps AttenuatorStep
        {
            get { return step; }
        }

        /// <summary>
        /// Returns the coeff collection correspondign to this attenuator step.
        /// </summary>
        public List<float> CalCoeffList
        {
            get { return coeffList; }
        }

        /// <summary>
        /// Stores the power and sizes the list to numPoints + 1 zeros; for 1601 points that gives
        /// 1602 entries.
        /// </summary>
        internal void SetupCoeffList(int numPoints, float dftPwr)
        {
            pwrUsed = dftPwr;
            HelperFunctions.ComputeNewListSize(numPoints + 1, coeffList, 0.0f);
        }

        /// <summary>
        /// This property returns the power used the get this step of coeff.
        /// </summary>
        public float CalEffPwrUsed
        {
            get { return pwrUsed; }
        }
    }
}
