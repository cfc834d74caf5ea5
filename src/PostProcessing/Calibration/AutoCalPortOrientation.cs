/*
 * Holds a port number paired with its orientation as plain get/set state behind
 * IAutoCalPortOrientation, with no checks or defaults beyond each enum's zero value.
 */
using ObneTec.PostProcessing.Calibration;
using ObneTec.MTEnum;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    class AutoCalPortOrientation : IAutoCalPortOrientation
    {
        /// <summary>
        /// Both fields hold their enum's default value until the properties are set.
        /// </summary>
        ObneTec.MTEnum.PortOrientation m_ePortOrientation;
        ObneTec.MTEnum.PortNumberEnum m_ePort;
        #region IAutocalPort Members

        public ObneTec.MTEnum.PortOrientation PortOrientation
        {
            get
            {
                return m_ePortOrientation;
            }
            set
            {
                m_ePortOrientation = value;
            }
        }

        public ObneTec.MTEnum.PortNumberEnum Port
        {
            get
            {
                return m_ePort;
            }
            set
            {
                m_ePort = value;
            }
        }

        #endregion
    }
}
