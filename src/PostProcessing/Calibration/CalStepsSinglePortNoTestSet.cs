/*
 * Builds the ordered step list for a one-port calibration on hardware without a test set.
 * PrepareSteps takes the pass count from the port selection and wipes the caller's array. For each
 * pass it appends the load, open and short steps chosen by CalStepsData, puts a connector-change
 * step between passes, and ends with a DoneCalSteps terminator. CalStepsData must be assigned
 * before PrepareSteps runs; its Step value is reset and then set to the final count.
 */
using ObneTec.MTEnum;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    public class CalStepsSinglePortNoTestSet : ICalSteps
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

        internal CalStepsSinglePortNoTestSet(RFCalAC rfCalAC)
        {
            m_RFCalAC = rfCalAC;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Port1 or Port2 give one pass, Ports12 gives two, and every other selection falls back to
        /// one pass.
        /// </summary>
        private int DetermineNumberOfCals()
        {
            int iNumberofCals = 0;

            switch (m_ifCalStepsData.PortSelection)
            {
                case ObneTec.MTEnum.CalPort.Port1:
                case ObneTec.MTEnum.CalPort.Port2:
                    iNumberofCals = 1;
                    break;

                case ObneTec.MTEnum.CalPort.Ports12:
                    iNumberofCals = 2;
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

            // Every slot starts as TooMany, so anything past the terminator holds a known value.
            // The array must hold all steps plus the terminator, or indexing throws.
            for (int i = 0; i < doCalSteps.Length; i++)
                doCalSteps[i] = ACDoSteps.TooMany;

            iStep = 0;
            doCalSteps[iStep++] = ACDoSteps.doNoStep;

            // Example: Ports12 with FullOnePort, no EnhancedCal and no N2503BST gives doNoStep,
            // L1, Open, Short, connection change, L1, Open, Short, with DoneCalSteps at index 8,
            // and 8 is returned. Any other CalType adds nothing in the switch, which leaves only
            // the connection changes.
            for (int iLoop = 0; iLoop < iNumberOfCals; iLoop++)
            {
                switch (m_ifCalStepsData.CalType)
                {
                    case ObneTec.MTEnum.CalType.FullOnePort:
                    case ObneTec.MTEnum.CalType.FullOnePortWithAdapterRemoval:
                        PrepareStepsFullOnePort(ref doCalSteps, ref iStep);
                        break;
                }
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

    } // CalStepsSinglePortNoTestSet
} // namespace
