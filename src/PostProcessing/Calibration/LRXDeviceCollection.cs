/*
 * Holds the LRX device objects for one channel as a list, and the indexer uses each device-number
 * enum value's integer as the list position. The constructor creates one LRXDevice for each enum
 * value from LRXDevice1 whose integer value is below maxDevice, and hands this collection to each
 * device. SetCalActions forwards action flags to the shared calibration parameter object. Only the
 * device list is serialized, so a deserialized collection needs SetParent before SetCalActions can
 * work.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Runtime.Serialization;
using ObneTec.PostProcessing.Calibration;
using ObneTec;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    [Serializable]
    internal class LRXDeviceCollection : ILRXDeviceCollection, IILRXDeviceCollection
    {
        /// <summary>
        /// Not written by GetObjectData, so it is back at its default after deserialization.
        /// </summary>
        private MTEnum.ChannelEnum chanNum;
        private List<ILRXDevice> lrxDevices;
        /// <summary>
        /// Shared calibration parameter object, taken from the constructor or SetParent; the
        /// deserialization constructor leaves it null.
        /// </summary>
        private IICommonRFCalParamAccess commonStruct;

        #region Implementation of IILRXDeviceCollection
        /// <summary>
        /// LRXDeviceCollection constructor.
        /// </summary>
        /// <param name="maxPort">
        /// The Maximum port number for an instance of lrxDevices.
        /// </param>
        /// <param name="maxDevice">
        /// The Maximum number of LRX Device on this channel.
        /// </param>
        public LRXDeviceCollection(int maxPort,
                                int maxDevice, MTEnum.ChannelEnum chanNum, IICommonRFCalParamAccess c)
        {
            commonStruct = c;
            this.chanNum = chanNum;

            this.LrxDevices = new List<ILRXDevice>(maxDevice);
            // The loop compares enum values with maxDevice cast to the enum, so the number of
            // devices created is maxDevice minus the integer value of LRXDevice1; at or below that
            // value the list stays empty.
            for (MTEnum.LRXDevicesNum deviceNum = MTEnum.LRXDevicesNum.LRXDevice1;
                deviceNum < (MTEnum.LRXDevicesNum)maxDevice; deviceNum++)
            {
                // Each device receives this collection as its owner, so it is linked to the same
                // collection whose list holds it.
                LRXDevice lrxDevice = new LRXDevice(maxPort, deviceNum, this);
                this.LrxDevices.Add(lrxDevice);

            }
        }

        /// <summary>
        /// Re-attaches the parameter object after deserialization; until this runs, SetCalActions
        /// dereferences null.
        /// </summary>
        internal void SetParent(IICommonRFCalParamAccess c)
        {
            commonStruct = c;
        }
        #endregion

        #region Serialization
        /// <summary>
        /// Deserialization Constructor
        /// </summary>
        protected LRXDeviceCollection(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // Restores the list only; chanNum and commonStruct keep their defaults.
                this.lrxDevices = (List<ILRXDevice>)info.GetValue("LRXDevices", typeof(List<ILRXDevice>));
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in deserialization of LRXDeviceCollection", e);
                // A bare throw after logging rethrows the original exception with its stack trace.
                throw;
            }
        }

        /// <summary>
        /// ISerializable Interface Implementation
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("LRXDevices", this.lrxDevices);
            }
            catch
            {
                throw;
            }
        }
        #endregion

        /// <summary>
        /// The list containing LRXDevices.
        /// </summary>
        public List<ILRXDevice> LrxDevices
        {
            get { return lrxDevices; }
            set { lrxDevices = value; }
        }

        #region Implementation of IEnumerable
        public int Count
        {
            get { return this.LrxDevices.Count; }
        }

        public IEnumerator<ILRXDevice> GetEnumerator()
        {
            return this.LrxDevices.GetEnumerator();
        }

        public ILRXDevice this[MTEnum.LRXDevicesNum key]
        {
            get
            {
                // The key's integer value is used directly as a list index; a value outside
                // 0..Count-1 throws ArgumentOutOfRangeException.
                return this.LrxDevices[(int)key];
            }
            set
            {
                this.LrxDevices[(int)key] = value;
            }
        }
        #endregion

        public MTEnum.ChannelEnum ChanNum
        {
            get { return chanNum; }
            set { chanNum = value; }
        }

        public void SetCalActions(CalActionBitField.ActionFlag flag)
        {
            // Delegates to the shared parameter object, which must already be set by the
            // constructor or SetParent.
            commonStruct.SetCalActions(flag);
        }
    }
}
