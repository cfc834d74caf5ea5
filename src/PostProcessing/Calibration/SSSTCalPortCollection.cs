using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ObneTec.PostProcessing.Calibration;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    /// <summary>
    /// Contains SSST cal ports
    /// </summary>
    [Serializable]
    internal class SSSTCalPortCollection : ISSSTCalPortCollection, ISerializable
    {
        #region Constructor
        /// <summary>
        /// Construst list of SSST calibrations
        /// </summary>
        /// <param name="num">Number of cal ports</param>
        public SSSTCalPortCollection(int num, IICommonRFCalParamAccess commonStruct)
        {
            // num is used only as the list capacity and the loop count. Zero gives an empty
            // collection, and a negative num throws in the List constructor.
            calPortList = new List<ISSSTCalPort>(num);
            for (int i = 0; i < num; i++)
            {
                // Each port gets its own connector, but all ports share commonStruct.
                SSSTCalPort cp = new SSSTCalPort(commonStruct);
                calPortList.Add(cp);
            }
        }

        /// <summary>
        /// Constructor for serialization
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected SSSTCalPortCollection(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // Ports come back without their common struct or kit access. Call
                // AssignCommonStruct before using them.
                calPortList = (List<ISSSTCalPort>)info.GetValue("CalPortList", typeof(List<ISSSTCalPort>));
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in serialization of SSSTCalPortCollection.", ex);
                throw ex;
            }
        }
        #endregion

        #region Serialization
        /// <summary>
        /// Get the requested values from the file for serialization
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("CalPortList", calPortList);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SSLTPortCollection", ex);
                throw ex;
            }
        }
        #endregion

        #region ISSSTCalPortCollection Implementation
        /// <summary>
        /// Assign common struct to deserialized port. Needed for database
        /// storage.
        /// </summary>
        /// <param name="commonStruct">Common struct to assign</param>
        public void AssignCommonStruct(IICommonRFCalParamAccess commonStruct)
        {
            // A null list is skipped silently and the ports stay unwired.
            if (calPortList != null)
            {
                foreach (ISSSTCalPort p in calPortList)
                {
                    // The casts assume every port is an SSSTCalPort whose connector derives from
                    // ConnectorObjects. Any other implementation throws InvalidCastException.
                    SSSTCalPort port = (SSSTCalPort)p;
                    port.CommonStruct = commonStruct;
                    //ensure that CalKitAccess is valid
                    ((ConnectorObjects)port.Connector).KitAccessPoint = commonStruct.SysCtrl.CalKitAccess;
                }
            }
        }

        /// <summary>
        /// Indexer into the collection
        /// </summary>
        /// <param name="key">Index of the connector to retrieve</param>
        /// <returns>Connector information</returns>
        public ISSSTCalPort this[object key]
        {
            // The key must box an int; any other type throws InvalidCastException. Out-of-range
            // values throw from List.
            get { return CalPortList[(int)key]; }
            set { CalPortList[(int)key] = value; }

        }

        /// <summary>
        /// Enumerator
        /// </summary>
        /// <returns></returns>
        public IEnumerator<ISSSTCalPort> GetEnumerator()
        {
            return CalPortList.GetEnumerator();
        }

        /// <summary>
        /// Count of cal port list
        /// </summary>
        public int Count { get { return CalPortList.Count; } }

        /// <summary>
        /// List of cal ports
        /// </summary>
        public List<ISSSTCalPort> CalPortList
        {
            get { return calPortList; }
            set { calPortList = value; }
        }  List<ISSSTCalPort> calPortList;
        #endregion
    }
}
