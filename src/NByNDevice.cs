/*
 * Stores the length of one named device and tells the parent NByN, passing the device name,
 * whenever the length changes. Only the length is serialized, not the name or the parent. A
 * deserialized device therefore has the enum's default name and no parent, and its changes notify
 * nothing until Parent is assigned. Errors during clone or reset are logged and rethrown;
 * serialization errors are logged only.
 */
using System;

using ObneTec;


namespace VallaLio.Impl
{
    [Serializable]
    internal class NByNDevice :
        INByNDevice,
        System.Runtime.Serialization.ISerializable
    {
        private MTEnum.NbyNDeviceEnum deviceName;
        private double length;

        internal NByN Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        #region Interface Constructor and Serializer
        /// <summary>
        /// The name is fixed here; DeviceName has no setter.
        /// </summary>
        public NByNDevice(MTEnum.NbyNDeviceEnum name, NByN parent)
        {
            this.deviceName = name;
            this.parent = parent;
        }

        protected NByNDevice(
            System.Runtime.Serialization.SerializationInfo info,
   System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                this.length = info.GetDouble("Length");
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
                info.AddValue("Length", this.length);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("error in GetObjectData of NByNDevicePairs.cs", e);
            }
        }

        /// <summary>
        /// Writes the field directly and then notifies the parent once.
        /// </summary>
        internal void InitializeFromClone(INByNDevice clone)
        {
            try
            {
                this.length = clone.Length;
                this.InformParentOfUpdate();
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of NByNDevicePairs.cs.", e);
                throw e;
            }
        }
        /// <summary>
        /// The reset goes through the Length property, so it notifies the parent as well.
        /// </summary>
        internal void SetToDefault()
        {
            try
            {
                this.Length = 0.0;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetToDefault of NByNDevicePairs.cs.", e);
                throw e;
            }
        }
        #endregion

        NByN parent;
        public MTEnum.NbyNDeviceEnum DeviceName
        {
            get { return this.deviceName; }
        }
        public double Length
        {
            get
            {
                return this.length;
            }
            set
            {
                this.length = value;
                this.InformParentOfUpdate();
            }
        }

        /// <summary>
        /// With a null parent, updates are silent; otherwise the parent is told which device
        /// changed.
        /// </summary>
        internal void InformParentOfUpdate()
        {
            if (this.Parent != null)
            {
                this.Parent.InformClientToUpdateDevices(this.deviceName);
            }
        }
    }
}
