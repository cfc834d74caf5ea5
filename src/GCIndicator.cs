/*
 * Holds the display state of one indicator: an on flag, a label, an x position and y value, and a
 * readout string with its own on flag. Getters are public while every setter is internal, so only
 * code in this assembly can change the state.
 */
using System;
using System.Runtime.Serialization;

using ObneTec;

namespace VallaLio.Impl
{
    [Serializable]
    class GCIndicator : IGCIndicator, ISerializable
    {
        #region IGCIndicator Members
        /// <summary>
        /// A new indicator starts off, with an empty label and readout text and both positions at
        /// zero.
        /// </summary>
        public GCIndicator() { }

        private bool isOn = false;
        public bool IsOn
        {
            get { return isOn; }
            internal set
            {
                isOn = value;
            }
        }

        /// <summary>
        /// The label and readout text start as empty strings rather than null, so readers get a
        /// usable string before anything is set.
        /// </summary>
        string indicatorLabel = "";
        bool isReadoutStringOn = false;

        private float indicatorYValue = 0;
        public float IndicatorYValue
        {
            get { return indicatorYValue; }
            internal set { indicatorYValue = value; }
        }

        private float indicatorXPosition = 0;
        public float IndicatorXPosition
        {
            get { return indicatorXPosition; }
            internal set { indicatorXPosition = value; }
        }
        string readoutString = "";
        public string IndicatorLabel
        {
            get
            {
                return indicatorLabel;
            }
            internal set { indicatorLabel = value; }
        }
        public bool IsReadoutStringOn
        {
            get
            {
                return isReadoutStringOn;
            }
            internal set
            {
                isReadoutStringOn = value;
            }
        }
        public string ReadoutString
        {
            get
            {
                return readoutString;
                
            }
            internal set { readoutString = value; }
        }
      
        public GCIndicator(SerializationInfo info, StreamingContext context)
        {
           
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            
        }
        #endregion
    }
}
