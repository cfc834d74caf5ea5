/*
 * Holds one enable flag for a backplane trigger line and carries it through custom serialization.
 * The serialization constructor reads the flag back from the same key that GetObjectData writes.
 * Cloning and resetting both act only on that flag.
 */
using System;
using System.Drawing.Design;
using System.Runtime.Serialization;

namespace VallaLio.Impl
{
    [Serializable()]
	internal class BackPlaneTriggerLines : ObneTec.IBackPlaneTriggers , ISerializable
    {
        #region Framework Member Variables & Properties
        private bool isEnable;
        /// <summary>
        /// Gets or sets the enable/disable status of this backplane trigger line
        /// </summary>
        public bool IsEnable
        {
            get { return isEnable; }
            set { isEnable = value; }
        }
        #endregion

        #region constructors
        public BackPlaneTriggerLines (bool enabled)
        {
            isEnable = enabled;
        }
        /// <summary>
        /// Runs when the object is deserialized. If the "IsEnabled" entry is absent, GetBoolean
        /// throws; the error is logged and rethrown, so deserialization fails.
        /// </summary>
        public BackPlaneTriggerLines(SerializationInfo info, StreamingContext context)
        {
            try
            {
                isEnable = info.GetBoolean("IsEnabled");
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of Trigger.", ex);
                throw ex;
            }
        }
        #endregion

        #region Serialization
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // This key must match the one read in the serialization constructor, or saved
                // objects cannot be restored.
                info.AddValue("IsEnabled", isEnable);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of Trigger.", ex);
                throw ex;
            }
        }
        #endregion

        #region IBackPlaneTriggers Members

        /// <summary>
        /// Copies only the enable flag; a null clone throws.
        /// </summary>
        public void InitializeFromClone(ObneTec.IBackPlaneTriggers clone)
        {
            isEnable = clone.IsEnable;
        }

        /// <summary>
        /// The default state is disabled.
        /// </summary>
        public void SetToDefault()
        {
            IsEnable = false;
        }


        #endregion
    }
}
