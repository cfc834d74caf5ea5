/*
 * Carries the calibration settings that the step builders read to decide which measurement steps
 * go into a sequence, plus the Step count they write back. Each property is a plain get/set over
 * one backing field with no checks, so an unset instance reports the zero value of each enum,
 * false and 0. The two-port builder also overwrites several of these values partway through
 * building a sequence, using the calibrator's primary configuration.
 */
using ObneTec.MTEnum;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    public class CCalStepsData : ICalStepsData
    {
        #region Private Data

        private ObneTec.MTEnum.CalType m_eCalType;

        private ObneTec.MTEnum.CalMethod m_eCalMethod;

        private bool m_bAutoSense;

        private bool m_bUseTrueThru;

        private bool m_bAdapterRemoval;

        /// <summary>
        /// Each PrepareSteps writes the index of its DoneCalSteps terminator here. That index
        /// equals the number of steps before it, counting the leading doNoStep.
        /// </summary>
        private int m_iStep;

        private ObneTec.MTEnum.ACType m_eACType;

        private ObneTec.MTEnum.CalPort m_ePortSelection;

        private bool m_bACBoxbackwards;

        /// <summary>
        /// In the two-port builder, true gives two passes of the cal steps with a connection change
        /// between them, and false gives one.
        /// </summary>
        private bool m_bUseCalB;
        private ObneTec.MTEnum.CalMode m_eCalMode;

        #endregion

        #region Public Methods
        public ObneTec.MTEnum.CalMode CalMode
        {
            get { return m_eCalMode; }
            set { m_eCalMode = value; }
        }


        public bool UseCalB
        {
            get { return m_bUseCalB; }
            set { m_bUseCalB = value; }
        }


        public ObneTec.MTEnum.CalType CalType
        {
            get { return m_eCalType; }
            set { m_eCalType = value; }
        }

        public ObneTec.MTEnum.CalMethod CalMethod
        {
            get { return m_eCalMethod; }
            set { m_eCalMethod = value; }
        }

        public bool AutoSense
        {
            get { return m_bAutoSense; }
            set { m_bAutoSense = value; }
        }

        public bool UseTrueThru
        {
            get { return m_bUseTrueThru; }
            set { m_bUseTrueThru = value; }
        }

        public bool AdapterRemoval
        {
            get { return m_bAdapterRemoval; }
            set { m_bAdapterRemoval = value; }
        }

        public int Step
        {
            get { return m_iStep; }
            set { m_iStep = value; }
        }

        public ObneTec.MTEnum.ACType ACType
        {
            get { return m_eACType; }
            set { m_eACType = value; }
        }

        public ObneTec.MTEnum.CalPort PortSelection
        {
            get { return m_ePortSelection; }
            set { m_ePortSelection = value; }
        }

        public bool ACBoxBackwards
        {
            get { return m_bACBoxbackwards; }
            set { m_bACBoxbackwards = value; }
        }




        #endregion


    } // public class CCalStepsData
} // namespace 
