/*
 * Stores the path name for one device pair and tells the parent NByN, passing the pair name,
 * whenever the path changes. Only the path name is serialized. After deserialization the pair name
 * is back at its initializer R1B and the parent is null, so updates notify nothing until Parent is
 * assigned. Errors during clone or reset are logged and rethrown; serialization errors are logged
 * only.
 */
using System;

using ObneTec;


namespace VallaLio.Impl
{
    [Serializable]
    internal class NByNDevicePairs :
        INByNDevicePairs,
        System.Runtime.Serialization.ISerializable
    {
        internal NByN Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        #region Interface Constructor and Serializer
        public NByNDevicePairs(MTEnum.NbyNDevicePairsEnum pairName, NByN parent)
        {
            this.pairName = pairName;
            this.parent = parent;
        }

        protected NByNDevicePairs(
            System.Runtime.Serialization.SerializationInfo info,
   System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                // If this read fails, the error is logged only and pathName keeps its initializer
                // value.
                this.pathName = info.GetString("PathName");

            }

            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("error in Serialization of NByNDevicePairs.", e);
            }
        }

        public void GetObjectData(
           System.Runtime.Serialization.SerializationInfo info,
           System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                info.AddValue("PathName", this.pathName);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("error in GetObjectData of NByNDevicePairs.cs", e);
            }
        }

        /// <summary>
        /// Copies the path name into the field and then notifies the parent once.
        /// </summary>
        internal void InitializeFromClone(INByNDevicePairs clone)
        {
            try
            {
                this.pathName = clone.PathName;
                this.InformParentOfUpdate();
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of NByNDevicePairs.cs.", e);
                throw e;
            }
        }
        /// <summary>
        /// Assigns through the PathName property, so the reset also notifies the parent.
        /// </summary>
        internal void SetToDefault()
        {
            try
            {
                this.PathName = "";
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetToDefault of NByNDevicePairs.cs.", e);
                throw e;
            }
        }
        #endregion

        /// <summary>
        /// This initializer is the pair name a deserialized object keeps, since the serialization
        /// constructor does not set it.
        /// </summary>
        MTEnum.NbyNDevicePairsEnum pairName = MTEnum.NbyNDevicePairsEnum.R1B;
        string pathName = "";

        NByN parent;	//the instance of the parent NByN class

        public MTEnum.NbyNDevicePairsEnum DevicePairName
        {
            get { return this.pairName; }
        }
        public string PathName
        {
            get { return this.pathName; }
            set
            {
                this.pathName = value;
                this.InformParentOfUpdate();
            }
        }

        /// <summary>
        /// Notifies only when a parent is attached, passing this pair's name.
        /// </summary>
        internal void InformParentOfUpdate()
        {
            if (this.Parent != null)
            {
                this.Parent.InformClientToUpdateDevicePairs(this.DevicePairName);
            }
        }
    }
}
