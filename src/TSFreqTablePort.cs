/*
 * Holds three DAC numbers for one port. Each setter stores its value and, when a freq table
 * control is attached, calls that control's InformToUpdate.
 */
using ObneTec;
using ObneTec.VNAException;
using VallaLio.Impl.Validation;
using VallaLio.Impl.ActionClass;

namespace VallaLio.Impl
{
    class TSFreqTablePort : ITSFreqTablePort
    {
        #region Variable Declarations

        //ITSFreqTablePort, used to store freq table port related info 

        uint srcClampDacNumber;
        /// <summary>
        /// Like the clamp value, this is 0 until set, with no range check.
        /// </summary>
        uint srcLevelDacNumber;
        uint srcShaperDacNumber;

        /// <summary>
        /// Null when the port is built with the parameterless constructor.
        /// </summary>
        IITSFreqTableControl freqTableCtrl;
        #endregion

        internal IITSFreqTableControl FreqTableCtrl
        {
            get { return freqTableCtrl; }
            set { freqTableCtrl = value; }
        }

        #region Constructors

        /// <summary>
        /// Links the port to a control, so its setters notify that control.
        /// </summary>
        public TSFreqTablePort(IITSFreqTableControl ctrl)
        {
            FreqTableCtrl = ctrl;
        }

        /// <summary>
        /// Creates a port with no control attached, so its setters only store values.
        /// </summary>
        public TSFreqTablePort()
        {
        }

        #endregion

        /// <summary>
        /// Skips notification when no control is attached.
        /// </summary>
        private void InformUpdateNeeded()
        {
            if (FreqTableCtrl != null)
                FreqTableCtrl.InformToUpdate();
        }

        #region ITSFreqTablePort Members

        /// <summary>
        /// The setter stores the value and informs the controller that an update is needed.
        /// </summary>
        public uint SrcClampDacNumber
        {
            get
            {
                return srcClampDacNumber;
            }
            set
            {
                srcClampDacNumber = value;
                InformUpdateNeeded();
            }
        }

        public uint SrcLevelDacNumber
        {
            get
            {
                return srcLevelDacNumber;
            }
            set
            {
                // Stores the value, then notifies even when it has not changed.
                srcLevelDacNumber = value; 
                InformUpdateNeeded();
            }
        }

        public uint SrcShaperDacNumber
        {
            get
            {
                return srcShaperDacNumber;
            }
            set
            {
                // Stores the value, then notifies even when it has not changed.
                srcShaperDacNumber = value;
                InformUpdateNeeded();
            }
        }
        #endregion
    }
}
