/*
 * Builds the ordered step list for two-port calibrations on a test set. PrepareSteps clears the
 * caller's array, writes doNoStep at index 0, and may add orientation steps. It then runs one or
 * two passes whose steps depend on CalType, with a connection change between passes. Before the
 * second pass, PortOverDataToCalSteps reloads several settings in the shared CalStepsData from the
 * calibrator's primary configuration, so the second pass can differ from the first. The final
 * index holds DoneCalSteps and is returned and stored in CalStepsData.Step.
 */
using ObneTec.MTEnum;


namespace VallaLio.Impl.PostProcessing.Calibration
{
    public class CalStepsTwoPortWithTestSet : ICalSteps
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

        internal CalStepsTwoPortWithTestSet(RFCalAC rfCalAC)
        {
            m_RFCalAC = rfCalAC;
        }

        #endregion

        #region Public Methods

        public int PrepareSteps(ref ACDoSteps[] doCalSteps)
        {

            int iStep = 0;
            // The pass count is fixed here, so UseCalB being overwritten between passes does not
            // change it.
            int iNumberOfCals = this.m_ifCalStepsData.UseCalB ? 2 : 1;
            m_ifCalStepsData.Step = 0;

            for (int i = 0; i < doCalSteps.Length; i++)
                doCalSteps[i] = ACDoSteps.TooMany;

            iStep = 0;
            doCalSteps[iStep++] = ACDoSteps.doNoStep;
            // Orientation steps are added once, before all passes; an AutoSense value loaded
            // between passes does not add them again.
            if (m_ifCalStepsData.AutoSense)
            {
                PrepareSteps(ref doCalSteps, ref iStep, m_ifCalStepsData.AutoSense);
            }

            for (int iLoop = 0; iLoop < iNumberOfCals; iLoop++)
            {
                // CalTypes other than the three handled add no steps, so such a pass contributes
                // only the connection change.
                switch (m_ifCalStepsData.CalType)
                {
                    case CalType.FullTwoPort:
                        PrepareStepsFullTwoPort(ref doCalSteps, ref iStep);
                        break;
                    case CalType.OnePathTwoPortForward:
                        PrepareStepsOnePathTwoPortForward(ref doCalSteps, ref iStep);
                        break;
                    case CalType.OnePathTwoPortReverse:
                        PrepareStepsOnePathTwoPortReverse(ref doCalSteps, ref iStep);
                        break;
                }
                if (iLoop < (iNumberOfCals - 1))
                {
                    doCalSteps[iStep++] = ACDoSteps.doACModConnectionChange;
                    // Must follow the change step. It replaces UseTrueThru, AutoSense,
                    // AdapterRemoval, PortSelection and UseCalB for the next pass, while CalType,
                    // CalMethod and ACType keep their values.
                    this.PortOverDataToCalSteps();
                }

            } // for not more than 2 loops (1/2 of cal)
            m_ifCalStepsData.Step = iStep;
            doCalSteps[m_ifCalStepsData.Step] = ACDoSteps.DoneCalSteps;
            return iStep;
        }
        #endregion        

        #region Private Methods

        /// <summary>
        /// Reads the channel calibrator's primary (CalXConfig.Pri) configuration into CalStepsData,
        /// changing the object the caller supplied. The calibrator must be an RFCalibrator or the
        /// cast throws. UseTrueThru becomes true only when TrueReciprocalSetup equals ON.
        /// </summary>
        private void PortOverDataToCalSteps()
        {
            CalStepsData.UseTrueThru = ((RFCalibrator)m_RFCalAC.ChannelComponents.TrCalibrator).AutoCalConfigColl[CalXConfig.Pri].TrueReciprocalSetup == TrueReciprocal.ON ? true : false;
            CalStepsData.AutoSense = ((RFCalibrator)m_RFCalAC.ChannelComponents.TrCalibrator).AutoCalConfigColl[CalXConfig.Pri].AutoSense;
            CalStepsData.AdapterRemoval = ((RFCalibrator)m_RFCalAC.ChannelComponents.TrCalibrator).AutoCalConfigColl[CalXConfig.Pri].IsAdapterRemovalMode;
            CalStepsData.PortSelection = ((RFCalibrator)m_RFCalAC.ChannelComponents.TrCalibrator).AutoCalConfigColl[CalXConfig.Pri].CalPortSelection;
            CalStepsData.UseCalB = ((RFCalibrator)m_RFCalAC.ChannelComponents.TrCalibrator).AutoCalConfigColl[CalXConfig.Pri].CalUsed;
        }

        /// <summary>
        /// Adds the six orientation steps, from doPreOrient to doPostOrient, only when the stored
        /// AutoSense flag is set and CalMethod is EnhancedCal. AutoSense with any other method adds
        /// nothing.
        /// </summary>
        private void PrepareSteps(ref ACDoSteps[] doCalSteps, ref int iStep, bool bAutoSense)
        {

            if (m_ifCalStepsData.AutoSense && m_ifCalStepsData.CalMethod == CalMethod.EnhancedCal)
            {
                doCalSteps[iStep++] = ACDoSteps.doPreOrient;
                doCalSteps[iStep++] = ACDoSteps.doOrient2;
                doCalSteps[iStep++] = ACDoSteps.doOrient3;
                doCalSteps[iStep++] = ACDoSteps.doOrient4;
                doCalSteps[iStep++] = ACDoSteps.doOrientRest;
                doCalSteps[iStep++] = ACDoSteps.doPostOrient;

            }
        }

        /// <summary>
        /// Six steps alternating ports A and B: load, then open, then short.
        /// </summary>
        private void MeasureLoad1OpenShortPortsAB(ref ACDoSteps[] doCalSteps, ref int iStep)
        {
            doCalSteps[iStep++] = ACDoSteps.doL1PortA;
            doCalSteps[iStep++] = ACDoSteps.doL1PortB;
            doCalSteps[iStep++] = ACDoSteps.doOPortA;
            doCalSteps[iStep++] = ACDoSteps.doOPortB;
            doCalSteps[iStep++] = ACDoSteps.doSPortA;
            doCalSteps[iStep++] = ACDoSteps.doSPortB;
        }

        /// <summary>
        /// Seven extra steps for EnhancedCal: second and third loads on both ports, then three thru
        /// steps ending with doT4xx.
        /// </summary>
        private void MeasureLoad23PortsABThru234(ref ACDoSteps[] doCalSteps, ref int iStep)
        {
            doCalSteps[iStep++] = ACDoSteps.doL2PortA;
            doCalSteps[iStep++] = ACDoSteps.doL2PortB;
            doCalSteps[iStep++] = ACDoSteps.doL3PortA;
            doCalSteps[iStep++] = ACDoSteps.doL3PortB;
            doCalSteps[iStep++] = ACDoSteps.doT2xx;
            doCalSteps[iStep++] = ACDoSteps.doT3xx;
            doCalSteps[iStep++] = ACDoSteps.doT4xx;
        }

        private void PrepareUseTrueThruSteps(ref ACDoSteps[] doCalSteps, ref int iStep)
        {
            doCalSteps[iStep++] = ACDoSteps.doPreTThru;
            doCalSteps[iStep++] = ACDoSteps.doTrueThru;
        }


        /// <summary>
        /// Example with no true thru, no adapter removal, no EnhancedCal and no N2503BST: the six
        /// load/open/short steps plus doTxx, so PrepareSteps returns 8 for one pass. With true
        /// thru, doTxx is left out and doPreTThru then doTrueThru come last instead.
        /// </summary>
        private void PrepareStepsFullTwoPort(ref ACDoSteps[] doCalSteps, ref int iStep)
        {
            MeasureLoad1OpenShortPortsAB(ref doCalSteps, ref iStep);

            if (m_ifCalStepsData.UseTrueThru == false)
                doCalSteps[iStep++] = ACDoSteps.doTxx;

            if (m_ifCalStepsData.CalMethod == CalMethod.EnhancedCal)
            {
                MeasureLoad23PortsABThru234(ref doCalSteps, ref iStep);
            }

            // The N2503BST extra thru is skipped in adapter-removal mode and is not repeated in
            // the second half. With EnhancedCal it comes right after the helper's own doT4xx.
            if (m_ifCalStepsData.ACType == ACType.N2503BST && (m_ifCalStepsData.AdapterRemoval==false))
            {
                doCalSteps[iStep++] = ACDoSteps.doT4xx;
            }
            if (m_ifCalStepsData.UseTrueThru)
            {
                PrepareUseTrueThruSteps(ref doCalSteps, ref iStep);

            }
            // Adapter removal appends doAfterFirstCal and then repeats the load/open/short, thru,
            // enhanced and true-thru steps. A pass without EnhancedCal or true thru grows from 7
            // to 15 steps.
            if (m_ifCalStepsData.AdapterRemoval)
            {
                doCalSteps[iStep++] = ACDoSteps.doAfterFirstCal;

                MeasureLoad1OpenShortPortsAB(ref doCalSteps, ref iStep);

                if (m_ifCalStepsData.UseTrueThru == false)
                    doCalSteps[iStep++] = ACDoSteps.doTxx;

                if (m_ifCalStepsData.CalMethod == CalMethod.EnhancedCal)
                {
                    MeasureLoad23PortsABThru234(ref doCalSteps, ref iStep);
                }
                
                if (m_ifCalStepsData.UseTrueThru)
                {
                    PrepareUseTrueThruSteps(ref doCalSteps, ref iStep);
                }
            }
        }


        /// <summary>
        /// Forward one-path uses port A only: load, open and short, then doTxx unless true thru,
        /// two EnhancedCal loads, doT4xx for an N2503BST even in adapter-removal mode, and the
        /// true-thru pair last.
        /// </summary>
        private void PrepareStepsOnePathTwoPortForward(ref ACDoSteps[] doCalSteps, ref int iStep)
        {
            doCalSteps[iStep++] = ACDoSteps.doL1PortA;
            doCalSteps[iStep++] = ACDoSteps.doOPortA;
            doCalSteps[iStep++] = ACDoSteps.doSPortA;

            if (m_ifCalStepsData.UseTrueThru == false)
                doCalSteps[iStep++] = ACDoSteps.doTxx;

            if (m_ifCalStepsData.CalMethod == CalMethod.EnhancedCal)
            {
                doCalSteps[iStep++] = ACDoSteps.doL2PortA;
                doCalSteps[iStep++] = ACDoSteps.doL3PortA;
            }

            if (m_ifCalStepsData.ACType == ACType.N2503BST)
            {
                doCalSteps[iStep++] = ACDoSteps.doT4xx;
            }

            if (m_ifCalStepsData.UseTrueThru)
            {
                doCalSteps[iStep++] = ACDoSteps.doPreTThru;
                doCalSteps[iStep++] = ACDoSteps.doTrueThru;
            }
        }


        /// <summary>
        /// Mirrors the forward case on port B, in the same order and under the same conditions.
        /// </summary>
        private void PrepareStepsOnePathTwoPortReverse(ref ACDoSteps[] doCalSteps, ref int iStep)
        {
            doCalSteps[iStep++] = ACDoSteps.doL1PortB;
            doCalSteps[iStep++] = ACDoSteps.doOPortB;
            doCalSteps[iStep++] = ACDoSteps.doSPortB;
            if (m_ifCalStepsData.UseTrueThru == false)
                doCalSteps[iStep++] = ACDoSteps.doTxx;

            if (m_ifCalStepsData.CalMethod == CalMethod.EnhancedCal)
            {
                doCalSteps[iStep++] = ACDoSteps.doL2PortB;
                doCalSteps[iStep++] = ACDoSteps.doL3PortB;
            }

            if (m_ifCalStepsData.ACType == ACType.N2503BST)
            {
                doCalSteps[iStep++] = ACDoSteps.doT4xx;
            }

            if (m_ifCalStepsData.UseTrueThru)
            {
                doCalSteps[iStep++] = ACDoSteps.doPreTThru;
                doCalSteps[iStep++] = ACDoSteps.doTrueThru;
            }

        }


        #endregion
    } // class CalStepsTwoPortWithTestSet

} // namespace
