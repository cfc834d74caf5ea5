/*
 * Holds the two AutoCalParams entries, for set A and set B, and looks them up by CalXConfig
 * through their position in a list. The constructor builds both entries around one shared
 * RFCalibrator. A calibration mode is kept alongside the entries and is not passed to them.
 * Serialization writes and reads back only the entry list, so a restored instance has no
 * calibrator reference and its mode returns to the CalSetGUIMode default.
 */
using System;
using System.Collections.Generic;


using ObneTec;
using ObneTec.MTEnum;
using ObneTec.PostProcessing.Calibration;

using System.Drawing.Design;
using System.Runtime.Serialization;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    /// <summary>
    /// This is a collection of Property Objects
    /// </summary>
    /// 
    [Serializable]
    class AutoCalConfigCollection : IAutoCalConfigColl
    {
        private List<IAutoCalParams> coll;

        #region IAutoCalConfigColl Members

        public IAutoCalParams this[CalXConfig key]
        {
            get
            {
                // The key's integer value is used directly as the list index, so it must match the
                // add order in the constructor, with A first and B second; any value past the end
                // throws ArgumentOutOfRangeException from the list.
                return coll[(int)key];
            }
            set
            {
                coll[(int)key] =  value;
            }
        }

        System.Collections.Generic.IEnumerator<IAutoCalParams> IAutoCalConfigColl.GetEnumerator()
        {
            return coll.GetEnumerator();
        }

        int IAutoCalConfigColl.Count
        {
            get { return coll.Count; }
        }

        #endregion

        #region IAutoCalConfigColl Members


        RFCalibrator m_RFCalibrator;

        /// <summary>
        /// Constructor
        /// </summary>
        public AutoCalConfigCollection(RFCalibrator rfCalObj)
        {          
            m_RFCalibrator = rfCalObj;

            coll = new List<IAutoCalParams>();
            
            // Both entries get the same calibrator, so a setting either one forwards to it, such
            // as the port selection, is seen by the other.
            AutoCalParams objA = new AutoCalParams(CalXConfig.CalSetA, m_RFCalibrator);
            AutoCalParams objB = new AutoCalParams(CalXConfig.CalSetB, m_RFCalibrator);

            coll.Add(objA);
            coll.Add(objB);
                  
        }

        #endregion

        private CalMode m_eCalMode = CalMode.CalSetGUIMode;
        //Use the CalConfig to determine which calset you're getting the calmode of
        public CalMode CalibrationMode
        {
            get
            {
                return m_eCalMode;
            }

            set
            {
                m_eCalMode = value;
            }
        }

        #region ISerialize Members

        //These need to stay for the Marshalling
        protected AutoCalConfigCollection(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // Reads the same key that GetObjectData writes; renaming only one side stops
                // restoring from finding the list.
                coll = (List<IAutoCalParams>)info.GetValue("AutoCalConfigCollection", typeof(List<IAutoCalParams>));
            }
            catch
            {
                throw;
            }
        }
        
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("AutoCalConfigCollection", coll);
            }
            catch
            {
                throw;
            }
        }

        #endregion
    }
}
