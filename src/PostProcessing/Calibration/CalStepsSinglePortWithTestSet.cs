/*
 * Builds the ordered step list for one-port calibrations on a test set with up to four ports. The
 * port selection sets how many single-port passes run, from one to four. Each pass appends the
 * load, open and short steps the settings call for, and a connector-change step separates passes.
 * The caller's array is cleared first and ends with DoneCalSteps, whose index is both returned and
 * stored in CalStepsData.Step, so CalStepsData must be set beforehand.
 */
using ObneTec.MTEnum;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    public class CalStepsSinglePortWithTestSet : ICalSteps
    {
        #region Private Data

        private RFCalAC m_RFCalAC;

        private ICalStepsData m_ifCalStepsData;

        #endregion

        #region Public Properties

        public ICalStepsData CalStepsData
        {
            get
            {
                return m_ifCalStepsData;
            }
            set
            {
                m_ifCalStepsData = value;
            }
        }

        #endregion

        #region Internal Methods

        internal CalStepsSinglePortWithTestSet(RFCalAC rfCalAC)
        {
            m_RFCalAC = rfCalAC;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Single ports give one pass, port pairs two, triples three and All four; any other value
        /// falls back to one.
        /// </summary>
        private int DetermineNumberOfCals()
        {
            int iNumberofCals = 0;

            switch (m_ifCalStepsData.PortSelection)
            {
                case ObneTec.MTEnum.CalPort.Port1:
                case ObneTec.MTEnum.CalPort.Port2:
                case ObneTec.MTEnum.CalPort.Port3:
                case ObneTec.MTEnum.CalPort.Port4:
                    iNumberofCals = 1;
                    break;

                case ObneTec.MTEnum.CalPort.Ports12:
                case ObneTec.MTEnum.CalPort.Ports13:
                case ObneTec.MTEnum.CalPort.Ports14:
                case ObneTec.MTEnum.CalPort.Ports23:
                case ObneTec.MTEnum.CalPort.Ports24:
                case ObneTec.MTEnum.CalPort.Ports34:
                    iNumberofCals = 2;
                    break;

                case ObneTec.MTEnum.CalPort.Ports123:
                case ObneTec.MTEnum.CalPort.Ports124:
                case ObneTec.MTEnum.CalPort.Ports134:
                case ObneTec.MTEnum.CalPort.Ports234:
                    iNumberofCals = 3;
                    break;

                case ObneTec.MTEnum.CalPort.All:
                    iNumberofCals = 4;
                    break;

                default:
                    iNumberofCals = 1;
                    break;
            }

            return iNumberofCals;
        }

        public int PrepareSteps(ref ACDoSteps[] doCalSteps)
        {
            int iStep = 0;
            int iNumberOfCals = DetermineNumberOfCals();
            m_ifCalStepsData.Step = 0;

            for (int i = 0; i < doCalSteps.Length; i++)
                doCalSteps[i] = ACDoSteps.TooMany;

            iStep = 0;
            // Slot 0 holds doNoStep, so real steps start at index 1.
            doCalSteps[iStep++] = ACDoSteps.doNoStep;

            for (int iLoop = 0; iLoop < iNumberOfCals; iLoop++)
            {
                switch (m_ifCalStepsData.CalType)
                {
                    case ObneTec.MTEnum.CalType.FullOnePort:
                    case ObneTec.MTEnum.CalType.FullOnePortWithAdapterRemoval:
                        PrepareStepsFullOnePort(ref doCalSteps, ref iStep);
                        break;
                }
                // The connector change is written only between passes and never after the last
                // one, so four passes get three changes.
                if (iLoop < (iNumberOfCals - 1))
                {
                    doCalSteps[iStep++] = ACDoSteps.doACModConnChangeSinglePort;
                }
            }
            m_ifCalStepsData.Step = iStep;
            doCalSteps[m_ifCalStepsData.Step] = ACDoSteps.DoneCalSteps;
            return iStep;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Appends three steps, or five with EnhancedCal, plus one more for an N2503BST, and
        /// advances iStep past them. Example: All ports with EnhancedCal and an N2503BST gives 1 +
        /// 4×6 + 3 = 28 steps, so the terminator lands at index 28 and the array needs at least 29
        /// slots.
        /// </summary>
        private void PrepareStepsFullOnePort(ref ACDoSteps[] doCalSteps, ref int iStep)
        {
            doCalSteps[iStep++] = ACDoSteps.doL1SinglePortCal;
            doCalSteps[iStep++] = ACDoSteps.doOpenSinglePortCal;
            doCalSteps[iStep++] = ACDoSteps.doShortSinglePortCal;

            if (m_ifCalStepsData.CalMethod == ObneTec.MTEnum.CalMethod.EnhancedCal)
            {
                doCalSteps[iStep++] = ACDoSteps.doL2SinglePortCal;
                doCalSteps[iStep++] = ACDoSteps.doL3SinglePortCal;
            }

            if (m_ifCalStepsData.ACType == ObneTec.MTEnum.ACType.N2503BST)
            {
                doCalSteps[iStep++] = ACDoSteps.doT4xx;
            }
        }

        #endregion

    } // CalStepsSinglePortWithTestSet
} // namespace
