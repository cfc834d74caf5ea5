/*
 * Holds a fixed set of SSLT calibration ports, all built in the constructor with the same
 * parameter object, and indexed by an integer key. Serialization writes and reads only the list.
 * AssignCommonStruct then sets every port's parameter object and its connector's kit access point.
 * Count and enumeration pass straight through to the list.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Runtime.Serialization;
using ObneTec.PostProcessing.Calibration;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    /// <summary>
    /// A collection class carrying ISSLTCalPorts.
    /// </summary>
    [Serializable]
    internal class SSLTCalPortCollection : ISSLTCalPortCollection
    {
        /// <summary>
        /// A collection containing ISSLTCalPorts.
        /// </summary>
        private List<ISSLTCalPort> calPortList;

        /// <summary>
        /// The read/write access to calPortList.
        /// </summary>
        public List<ISSLTCalPort> CalPortList
        {
            get { return calPortList; }
            set { calPortList = value; }
        }

        /// <summary>
        /// Construct the SSLT Cal Ports.
        /// </summary>
        /// <param name="num"></param>
        /// <param name="commonStruct"></param>
        public SSLTCalPortCollection(int num, IICommonRFCalParamAccess commonStruct)
        {
            // The capacity equals num, so num = 0 gives an empty collection and a negative num
            // makes the List constructor throw ArgumentOutOfRangeException.
            calPortList = new List<ISSLTCalPort>(num);

            for (int i = 0; i < num; i++)
            {
                // Every port receives the same parameter object, so all of them share its
                // calibrator and kit access point.
                SSLTCalPort constCalPort = new SSLTCalPort(commonStruct);
                calPortList.Add(constCalPort);
            }
        }

        #region Serialization
        /// <summary>
        /// Deserialization Constructor.
        /// </summary>
        protected SSLTCalPortCollection(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // Only the list is restored; each port's parameter object and connector kit access
                // point must be assigned afterwards through AssignCommonStruct.
                this.calPortList = (List<ISSLTCalPort>)info.GetValue("CalPortList", typeof(List<ISSLTCalPort>));
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in serialization of SSLTCalPortCollection.", e);
                throw e;
            }
        }

        /// <summary>
        /// Implementation of the ISerializable interface.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("CalPortList", calPortList);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SSLTPortCollection", e);
                throw e;
            }
        }
        #endregion

        /// <summary>
        /// Re-links every port to a parameter object, and then points each port's connector at that
        /// object's kit access point.
        /// </summary>
        public void AssignCommonStruct(IICommonRFCalParamAccess commonStruct)
        {
            // A null list, such as one set through CalPortList, is skipped and nothing is
            // assigned.
            if (calPortList != null)
            {
                foreach (ISSLTCalPort calport in calPortList)
                {
                    ((SSLTCalPort)calport).CommonStruct = commonStruct;
                    // Each port must be an SSLTCalPort and its connector a ConnectorObjects; any
                    // other implementation throws InvalidCastException and stops the loop partway
                    // through.
                    SSLTCalPort sscalPort = (SSLTCalPort)calport;
                    ((ConnectorObjects)sscalPort.Connector).KitAccessPoint = commonStruct.SysCtrl.CalKitAccess;
                }
            }
        }
           
        #region Implementation of IEnumerable
        /// <summary>
        /// ISSLTCalPorts is to be indexed by the corresponding channel/port number.
        /// </summary>
        public ISSLTCalPort this[object key]
        {
            // The key is unboxed to int, so it must hold an int; a boxed long or double throws
            // InvalidCastException instead of being converted.
            get { return this.CalPortList[(int)key]; }
            set { this.CalPortList[(int)key] = value; }
        }

        public IEnumerator<ISSLTCalPort> GetEnumerator()
        {
            return this.CalPortList.GetEnumerator();
        }

        /// <summary>
        /// Returns the number of ISSLTCalPorts in the collection.
        /// </summary>
        public int Count
        {
            get { return this.CalPortList.Count; }
        }
        #endregion
    }
}
