using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CenterSpace.NMath.Core;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.Sweep;
using ObneTec.PostProcessing;
using ObneTec.PostProcessing.Calibration;
using ObneTec.VNAException;
using VallaLio.Impl;
using VallaLio.Impl.Sweep;
using VallaLio.Impl.PostProcessing.Calibration;

namespace VallaLio.Impl.PostProcessing
{
    /// <summary>Implementation of IRFCalibrator. This is the post processing control that handles RF Calibration. </summary>
    /// <seealso cref="IRFCalibrator"/>
    /// <seealso cref="PostProcessingControlBase"/>
	internal partial class RFCalibrator : PostProcessingControlBase, IRFCalibrator
	{
        #region Measurements
            
            #region SOLXCal Measurements
        
        /// <summary>This method kicks off the measurement of the Short calibration step.</summary> 
        /// <param name="port">the port to be measured. represented as an int from 1 to the number of RF ports on the VNA model.</param>
        /// <remarks>The system requires a set of required measurements that depend on the Calibration Type as chosen by the user.
        /// The user can determine what measurements are required for a specific calibration by calling the ControlFacade.IsMeasurementNeeded(CalMeasurementType) 
        /// method.</remarks>
        /// <exception cref="VNAArgumentException">When the port is out of range, this method will throw a vna argument exception.</exception>
        /// <exception cref="VNAMeasurementAbortException">Exception thrown when the calibration measurement is aborted from the user.</exception>
        /// <exception cref="VNAMeasurementException">Exception thrown when a calibration measurement fails.</exception>        
		public void MeasureShort(PortNumberEnum port)
		{
            try
            {
                // The port is validated against the bit for this standard on this port before the
                // setup check and the measurement, so an invalid port never starts a measurement.
                ValidateProperPort(port, DetermineBitToSet(CalMeasurementType.Short, port));
                CheckSetupSaved();
                InternalActiveCal.MeasureShort(port);
            }
            catch (VNAArgumentException e)
            {
                throw e;
            }
        }

        public void MeasureOffsetShort1(PortNumberEnum port)
        {
            try
            {
                ValidateProperPort(port, DetermineBitToSet(CalMeasurementType.OffsetShort1, port));
                CheckSetupSaved();
                InternalActiveCal.MeasureOffsetShort1(port);
            }
            catch (VNAArgumentException e)
            {
                throw e;
            }
        }

        public void MeasureOffsetShort2(PortNumberEnum port)
        {
            try
            {
                ValidateProperPort(port, DetermineBitToSet(CalMeasurementType.OffsetShort2, port));
                CheckSetupSaved();
                InternalActiveCal.MeasureOffsetShort2(port);
            }
            catch (VNAArgumentException e)
            {
                throw e;
            }
        }

        public void MeasureOffsetShort3(PortNumberEnum port)
        {
            try
            {
                ValidateProperPort(port, DetermineBitToSet(CalMeasurementType.OffsetShort3, port));
                CheckSetupSaved();
                InternalActiveCal.MeasureOffsetShort3(port);
            }
            catch (VNAArgumentException e)
            {
                throw e;
            }
        }

        public void MeasureIsolation(TransmissionPort port)
        {
            try
            {
                // Isolation is validated against the isolation bit for this transmission port
                // pair.
                ValidateProperPort(port, DeterminIsolBitToSet(port));
                CheckSetupSaved();
                InternalActiveCal.MeasureIsolation(port);
            }
            catch (VNAArgumentException e)
            {
                throw e;
            }
        }

                  
            
        /// <summary>This method kicks off the measurement of the Sliding Load calibration step.</summary>
        /// <param name="port">the port to be measured. represented as an int from 1 to the number of RF ports on the VNA model.</param>
        /// <remarks>The system requires a set of required measurements that depend on the Calibration Type as chosen by the user.
        /// The user can determine what measurements are required for a specific calibration by calling the ControlFacade.IsMeasurementNeeded(CalMeasurementType) 
        /// method.</remarks>
        /// <exception cref="VNAArgumentException">When the port is out of range, this method will throw a vna argument exception.</exception>
        /// <exception cref="VNAMeasurementAbortException">Exception thrown when the calibration measurement is aborted from the user.</exception>
        /// <exception cref="VNAMeasurementException">Exception thrown when a calibration measurement fails.</exception>
		public void MeasureSlidingLoad1(PortNumberEnum port)
		{
            try
            {
                // The sliding-load steps validate against a fixed flag that is the same for every
                // port.
                ValidateProperPort(port, CalMeasurementBitField.Flag.SlidingL1);
                CheckSetupSaved();
                InternalActiveCal.MeasureSlidingLoad1(port);
            }
            catch (VNAArgumentException e)
            {
                throw e;
            }
        }

        /// <summary>This method kicks off the measurement of the Sliding Load calibration step.</summary>
        /// <param name="port">the port to be measured. represented as an int from 1 to the number of RF ports on the VNA model.</param>
        /// <remarks>The system requires a set of required measurements that depend on the Calibration Type as chosen by the user.
        /// The user can determine what measurements are required for a specific calibration by calling the ControlFacade.IsMeasurementNeeded(CalMeasurementType) 
        /// method.</remarks>
        /// <exception cref="VNAArgumentException">When the port is out of range, this method will throw a vna argument exception.</exception>
        /// <exception cref="VNAMeasurementAbortException">Exception thrown when the calibration measurement is aborted from the user.</exception>
        /// <exception cref="VNAMeasurementException">Exception thrown when a calibration measurement fails.</exception>        
        public void MeasureSlidingLoad2(PortNumberEnum port)
        {
            try
            {                
                ValidateProperPort(port, CalMeasurementBitField.Flag.SlidingL2);                
                CheckSetupSaved();                
                InternalActiveCal.MeasureSlidingLoad2(port);
            }
            catch (VNAArgumentException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// This method kicks off the measurement of the Sliding Load calibration step.
        /// </summary>
        /// <param name="port">The port to be measured. represented as an int from 1 to the number of RF ports on the VNA model.</param>
        /// <remarks>The system requires a set of required measurements that depend on the Calibration Type as chosen by the user.
        /// The user can determine what measurements are required for a specific calibration by calling the ControlFacade.IsMeasurementNeeded(CalMeasurementType) 
        /// method.</remarks>
        /// <exception cref="VNAArgumentException">When the port is out of range, this method will throw a vna argument exception.</exception>
        /// <exception cref="VNAMeasurementAbortException">Exception thrown when the calibration measurement is aborted from the user.</exception>
        /// <exception cref="VNAMeasurementException">Exception thrown when a calibration measurement fails.</exception>
		public void MeasureSlidingLoad3(PortNumberEnum port)
		{
            try
            {
                ValidateProperPort(port, CalMeasurementBitField.Flag.SlidingL3);
                CheckSetupSaved();
                InternalActiveCal.MeasureSlidingLoad3(port);            
            }
            catch (VNAArgumentException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// This method kicks off the measurement of the Sliding Load calibration step.
        /// </summary>
        /// <param name="port">The port to be measured. represented as an int from 1 to the number of RF ports on the VNA model.</param>
        /// <remarks>The system requires a set of required measurements that depend on the Calibration Type as chosen by the user.
        /// The user can determine what measurements are required for a specific calibration by calling the ControlFacade.IsMeasurementNeeded(CalMeasurementType) 
        /// method.</remarks>
        /// <exception cref="VNAArgumentException">When the port is out of range, this method will throw a vna argument exception.</exception>
        /// <exception cref="VNAMeasurementAbortException">Exception thrown when the calibration measurement is aborted from the user.</exception>
        /// <exception cref="VNAMeasurementException">Exception thrown when a calibration measurement fails.</exception>        
        public void MeasureSlidingLoad4(PortNumberEnum port)
        {
            try
            {
                ValidateProperPort(port, CalMeasurementBitField.Flag.SlidingL4);
                CheckSetupSaved();
                InternalActiveCal.MeasureSlidingLoad4(port);
            }
            catch (VNAArgumentException e)
            {
                throw e;
            }
        }
        /// <summary>
        /// This method kicks off the measurement of the Sliding Load calibration step.
        /// </summary>
        /// <param name="port">The port to be measured. represented as an int from 1 to the number of RF ports on the VNA model.</param>
        /// <remarks>The system requires a set of required measurements that depend on the Calibration Type as chosen by the user.
        /// The user can determine what measurements are required for a specific calibration by calling the ControlFacade.IsMeasurementNeeded(CalMeasurementType) 
        /// method.</remarks>
        /// <exception cref="VNAArgumentException">When the port is out of range, this method will throw a vna argument exception.</exception>
        /// <exception cref="VNAMeasurementAbortException">Exception thrown when the calibration measurement is aborted from the user.</exception>
        /// <exception cref="VNAMeasurementException">Exception thrown when a calibration measurement fails.</exception>
		public void MeasureSlidingLoad5(PortNumberEnum port)
		{
            try
            {
                ValidateProperPort(port, CalMeasurementBitField.Flag.SlidingL5);
                CheckSetupSaved();
                InternalActiveCal.MeasureSlidingLoad5(port);
            }
            catch (VNAArgumentException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// This method kicks off the measurement of the Sliding Load calibration step.
        /// </summary>
        /// <param name="port">The port to be measured. represented as an int from 1 to the number of RF ports on the VNA model.</param>
        /// <remarks>The system requires a set of required measurements that depend on the Calibration Type as chosen by the user.
        /// The user can determine what measurements are required for a specific calibration by calling the ControlFacade.IsMeasurementNeeded(CalMeasurementType) 
        /// method.</remarks>
        /// <exception cref="VNAArgumentException">When the port is out of range, this method will throw a vna argument exception.</exception>
        /// <exception cref="VNAMeasurementAbortException">Exception thrown when the calibration measurement is aborted from the user.</exception>
        /// <exception cref="VNAMeasurementException">Exception thrown when a calibration measurement fails.</exception>        
        public void MeasureSlidingLoad6(PortNumberEnum port)
        {
            try
            {
                ValidateProperPort(port, CalMeasurementBitField.Flag.SlidingL6);
                CheckSetupSaved();
                InternalActiveCal.MeasureSlidingLoad6(port);
            }
            catch (VNAArgumentException e)
            {
                throw e;
            }
        }
            #endregion

            #region LRXCal Measurements

        /// <summary>
        /// This method kicks off the measurement of the Device1 Line calibration step for LRX Calibration class.
        /// </summary>
        /// <param name="port">The port to be measured. represented as an int from 1 to the number of RF ports on the VNA model.</param>
        /// <remarks>The system requires a set of required measurements that depend on the Calibration Type as chosen by the user.
        /// The user can determine what measurements are required for a specific calibration by calling the ControlFacade.IsMeasurementNeeded(CalMeasurementType) 
        /// method.</remarks>
        /// <exception cref="VNAArgumentException">When the port is out of range, this method will throw a vna argument exception.</exception>
        /// <exception cref="VNAMeasurementAbortException">Exception thrown when the calibration measurement is aborted from the user.</exception>
        /// <exception cref="VNAMeasurementException">Exception thrown when a calibration measurement fails.</exception>        
		public void MeasureDevice1Line(TransmissionPort port)
		{
            try
            {
                // LRX steps only check that the port is valid for LRX and do not check a
                // per-standard bit.
                ValidateProperLRXPort(port);
                CheckSetupSaved();
                InternalActiveCal.MeasureDevice1Line(port);
            }
            catch (VNAArgumentException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// This method kicks off the measurement of the Device1 Match calibration step for LRX Calibration class.
        /// </summary>
        /// <param name="port">The port to be measured. represented as an int from 1 to the number of RF ports on the VNA model.</param>
        /// <remarks>The system requires a set of required measurements that depend on the Calibration Type as chosen by the user.
        /// The user can determine what measurements are required for a specific calibration by calling the ControlFacade.IsMeasurementNeeded(CalMeasurementType) 
        /// method.</remarks>
        /// <exception cref="VNAArgumentException">When the port is out of range, this method will throw a vna argument exception.</exception>
        /// <exception cref="VNAMeasurementAbortException">Exception thrown when the calibration measurement is aborted from the user.</exception>
        /// <exception cref="VNAMeasurementException">Exception thrown when a calibration measurement fails.</exception>        
        public void MeasureDevice1Match(PortNumberEnum port)
        {
            try
            {
                ValidateProperLRXPort(port);
                CheckSetupSaved();
                InternalActiveCal.MeasureDevice1Match(port);
            }
            catch (VNAArgumentException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// This method kicks off the measurement of the Device2 Line calibration step for LRX Calibration class.
        /// </summary>
        /// <param name="port">The port to be measured. represented as an int from 1 to the number of RF ports on the VNA model.</param>
        /// <remarks>The system requires a set of required measurements that depend on the Calibration Type as chosen by the user.
        /// The user can determine what measurements are required for a specific calibration by calling the ControlFacade.IsMeasurementNeeded(CalMeasurementType) 
        /// method.</remarks>
        /// <exception cref="VNAArgumentException">When the port is out of range, this method will throw a vna argument exception.</exception>
        /// <exception cref="VNAMeasurementAbortException">Exception thrown when the calibration measurement is aborted from the user.</exception>
        /// <exception cref="VNAMeasurementException">Exception thrown when a calibration measurement fails.</exception>        
        public void MeasureDevice2Line(TransmissionPort port)
        {
            try
            {
                ValidateProperLRXPort(port);
                CheckSetupSaved();
                InternalActiveCal.MeasureDevice2Line(port);
            }
            catch (VNAArgumentException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// This method kicks off the measurement of the Device 2 Match calibration step for LRX Calibration class.
        /// </summary>
        /// <param name="port">The port to be measured. represented as an int from 1 to the number of RF ports on the VNA model.</param>
        /// <remarks>The system requires a set of required measurements that depend on the Calibration Type as chosen by the user.
        /// The user can determine what measurements are required for a specific calibration by calling the ControlFacade.IsMeasurementNeeded(CalMeasurementType) 
        /// method.</remarks>
        /// <exception cref="VNAArgumentException">When the port is out of range, this method will throw a vna argument exception.</exception>
        /// <exception cref="VNAMeasurementAbortException">Exception thrown when the calibration measurement is aborted from the user.</exception>
        /// <exception cref="VNAMeasurementException">Exception thrown when a calibration measurement fails.</exception>        
        public void MeasureDevice2Match(PortNumberEnum port)
        {
            try
            {
                ValidateProperLRXPort(port);
                CheckSetupSaved();
                InternalActiveCal.MeasureDevice2Match(port);
            }
            catch (VNAArgumentException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// This method kicks off the measurement of the Device3 Line calibration step for LRX Calibration class.
        /// </summary>
        /// <param name="port">The port to be measured. represented as an int from 1 to the number of RF ports on the VNA model.</param>
        /// <remarks>The system requires a set of required measurements that depend on the Calibration Type as chosen by the user.
        /// The user can determine what measurements are required for a specific calibration by calling the ControlFacade.IsMeasurementNeeded(CalMeasurementType) 
        /// method.</remarks>
        /// <exception cref="VNAArgumentException">When the port is out of range, this method will throw a vna argument exception.</exception>
        /// <exception cref="VNAMeasurementAbortException">Exception thrown when the calibration measurement is aborted from the user.</exception>
        /// <exception cref="VNAMeasurementException">Exception thrown when a calibration measurement fails.</exception>        
        public void MeasureDevice3Line(TransmissionPort port)
        {
            try
            {
                ValidateProperLRXPort(port);
                CheckSetupSaved();
                InternalActiveCal.MeasureDevice3Line(port);
            }
            catch (VNAArgumentException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// This method kicks off the measurement of the Device3 Match calibration step for LRX Calibration class.
        /// </summary>
        /// <param name="port">The port to be measured. represented as an int from 1 to the number of RF ports on the VNA model.</param>
        /// <remarks>The system requires a set of required measurements that depend on the Calibration Type as chosen by the user.
        /// The user can determine what measurements are required for a specific calibration by calling the ControlFacade.IsMeasurementNeeded(CalMeasurementType) 
        /// method.</remarks>
        /// <exception cref="VNAArgumentException">When the port is out of range, this method will throw a vna argument exception.</exception>
        /// <exception cref="VNAMeasurementAbortException">Exception thrown when the calibration measurement is aborted from the user.</exception>
        /// <exception cref="VNAMeasurementException">Exception thrown when a calibration measurement fails.</exception>        
        public void MeasureDevice3Match(PortNumberEnum port)
        {
            try
            {
                ValidateProperLRXPort(port);
                CheckSetupSaved();
                InternalActiveCal.MeasureDevice3Match(port);
            }
            catch (VNAArgumentException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// This method kicks off the measurement of the Device4 Line calibration step for LRX Calibration class.
        /// </summary>
        /// <param name="port">The port to be measured. represented as an int from 1 to the number of RF ports on the VNA model.</param>
        /// <remarks>The system requires a set of required measurements that depend on the Calibration Type as chosen by the user.
        /// The user can determine what measurements are required for a specific calibration by calling the ControlFacade.IsMeasurementNeeded(CalMeasurementType) 
        /// method.</remarks>
        /// <exception cref="VNAArgumentException">When the port is out of range, this method will throw a vna argument exception.</exception>
        /// <exception cref="VNAMeasurementAbortException">Exception thrown when the calibration measurement is aborted from the user.</exception>
        /// <exception cref="VNAMeasurementException">Exception thrown when a calibration measurement fails.</exception>        
        public void MeasureDevice4Line(TransmissionPort port)
        {
            try
            {
                ValidateProperLRXPort(port);
                CheckSetupSaved();
                InternalActiveCal.MeasureDevice4Line(port);
            }
            catch (VNAArgumentException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// This method kicks off the measurement of the Device4 Match calibration step for LRX Calibration class.
        /// </summary>
        /// <param name="port">The port to be measured. represented as an int from 1 to the number of RF ports on the VNA model.</param>
        /// <remarks>The system requires a set of required measurements that depend on the Calibration Type as chosen by the user.
        /// The user can determine what measurements are required for a specific calibration by calling the ControlFacade.IsMeasurementNeeded(CalMeasurementType) 
        /// method.</remarks>
        /// <exception cref="VNAArgumentException">When the port is out of range, this method will throw a vna argument exception.</exception>
        /// <exception cref="VNAMeasurementAbortException">Exception thrown when the calibration measurement is aborted from the user.</exception>
        /// <exception cref="VNAMeasurementException">Exception thrown when a calibration measurement fails.</exception>        
        public void MeasureDevice4Match(PortNumberEnum port)
        {
            try
            {
                ValidateProperLRXPort(port);
                CheckSetupSaved();
                InternalActiveCal.MeasureDevice4Match(port);
            }
            catch (VNAArgumentException e)
            {
                throw e;
            }
        }

            #endregion

            #region ACCal Measurements
        
        /// <summary>
        /// This method kicks off the measurement of the ThruTest calibration step.
        /// </summary>
        /// <remarks>The system requires a set of required measurements that depend on the Calibration Type as chosen by the user.
        /// The user can determine what measurements are required for a specific calibration by calling the ControlFacade.IsMeasurementNeeded(CalMeasurementType) 
        /// method.
        /// This measurement should only be done after the mesurement has been completed (showing in the MeasurementsCompledted's TureThru Property) for the
        /// AutoThru measurement.  If this is called before the Auto-Thru (aka Through) the SystemException will be thrown
        /// </remarks>
        /// <exception cref="VNAMeasurementException">Exception thrown when a calibration measurement fails.</exception>        
        public void MeasureTrueThru()
        {
            CheckSetupSaved();
            // The AC cal is measured only when it is the active cal. Otherwise nothing is
            // measured.
            if (InternalActiveCal == acCal)
            {
                acCal.MeasureTrueThru();
            }                      
        }

        public void MeasureAfterSwap()
        {
            CheckSetupSaved();
            if (InternalActiveCal == acCal)
            {
                // This calls the same TrueThru measurement as MeasureTrueThru.
                acCal.MeasureTrueThru();
            }            
        }
            #endregion        
        #endregion

        #region I CommonRFCalBase
        #region Common Params Manaagementt

        /// <summary>
        /// This method kicks off the interpolation if the cal already exists.
        /// </summary>
        private void PerformInterpCalOnRecall()
        {
            try
            {
                // In CW mode the coefficient table is built for a single point, whatever the
                // sweep's point count is.
                int numPoints = ChannelComponents.LinearFrequencySweep.Frequency.NumPoints;
                if (ChannelComponents.LinearFrequencySweep.CwMode.IsCwOn)
                {
                    numPoints = 1;
                }

                ((RFCalCoefficientCollection)InterpolativeCoefficientCollection).CreateCoefficientTable(CommonRFAccess.GetMaxErrorTermsNeeded(), numPoints);
                AssignFreqListToCoeff(InterpolativeCoefficientCollection);
                // On recall, having no BaseCal is allowed and just leaves the table empty.
                // PerformInterpCal below calls BaseCal without this check.
                if (BaseCal != null)
                {
                    BaseCal.PerformInterpCal(CoefficientsCollection, InterpolativeCoefficientCollection);
                }                
            }
            catch (Exception e)
            {
                // Errors are logged but not thrown again, so a failed interpolation does not stop
                // the recall.
                MtELWrapper.WriteErrorToEventLog("Error in PerformInterpCal call.", e);
            }
        }

        /// <summary>
        /// This method will kick off the interpolation if needed.
        /// </summary>
        private void PerformInterpCal()
        {
            try
            {
                int numPoints = ChannelComponents.LinearFrequencySweep.Frequency.NumPoints;
                if (ChannelComponents.LinearFrequencySweep.CwMode.IsCwOn)
                {
                    numPoints = 1;
                }

                ((RFCalCoefficientCollection)InterpolativeCoefficientCollection).CreateCoefficientTable(CommonRFAccess.GetMaxErrorTermsNeeded(), numPoints);
                AssignFreqListToCoeff(InterpolativeCoefficientCollection);
                BaseCal.PerformInterpCal(CoefficientsCollection, InterpolativeCoefficientCollection);

                // After interpolation the base cal is recalled so that the interpolated
                // coefficients are the ones in use.
                RecallBaseCal();
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in PerformInterpCal call.", e);
            }
        }
         
        private ILinearSegmentedSweep SegSweep
        {
            get
            {
                return ChannelComponents.LinearSegmentedSweep;
            }
        }


        private ILinearPowerSweep PowerSweep
        {
            get
            {
                return ChannelComponents.LinearPowerSweep;
            }
        }
        /// <summary>
        /// This method kicks off the events necessary when the main sweep has been
        /// changed.
        /// </summary>
        private void InformCalOfFreqChange()
        {
            // Do not exec AppFreqChanged while the AC Cal is busy.
            bool acCalBusy = false;
            // The AC cal busy state is read only when the AC cal is the active cal. For any other
            // cal the frequency change always goes ahead.
            if (InternalActiveCal == acCal)
            {
                acCalBusy = acCal.isACCalBusy;
            }
            
            if (!acCalBusy)
            {
                try
                {
                    SetCommonParams();
                    if (BaseCal != null)
                    {
                        // Interpolation runs only for a cal that is already applied with
                        // interpolation on, and never for an index-based cal sweep.
                        if (CalStatus && Interpolation && (ExistingCal.CalSweepType != SweepTypeEnum.IndexBased))
                        {
                            // Save the Cal Initialized status.
                            var calInit = CalInitiated;
                            // Perform the Interpolation
                            PerformInterpCal();
                            // Restore the Cal Status
                            CalInitiated = calInit;
                        }
                        // The processing parameters are clamped to the new point count before
                        // BaseCal is told about the frequency change.
                        ValidateProcessingParam();
                        BaseCal.AppFreqChanged();
                    }
                    else
                    {
                        // With no BaseCal, the channel's base cal module is still told about the
                        // frequency change.
                        ChannelComponents.BaseCalModule.AppFreqChanged();
                    }
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception in RFCalibrator.InformCalOfFreqChange: ", e);
                    // The exception is logged and then thrown again, so callers still see the
                    // failure.
                    throw e;
                }
            }
        }

        private void ValidateProcessingParam()
        {
            // If the power-sweep frequency index now points past the last display point, it is
            // reset to index 0. For example, with 101 display points an index above 100 becomes 0.
            if (ProcessingParams.PwrSwpFreqIndex > ProcessingParams.DisplayNumPoints - 1)
            {
                // default to the first frequency
                ProcessingParams.PwrSwpFreqIndex = 0;
            }

            // The total point count is never allowed to exceed the application point count. A
            // larger value is cut down to ApplicationNumPoints.
            if (ProcessingParams.TotalNumPoints > ProcessingParams.ApplicationNumPoints)
            {
                // we made it smaller
                processingParams.TotalNumPoints = ProcessingParams.ApplicationNumPoints;
            }
        }
        /// <summary>
        /// This method set the common params accordingly to the application behavior.
        /// </summary>
        private void SetCommonParams()
        {
            // Other sweep types leave the common parameters unchanged.
            switch (ChannelSweepType)
            {
                case SweepTypeEnum.Frequency:
                case SweepTypeEnum.Time:
                case SweepTypeEnum.IFBW:
                    if (!ChannelComponents.CwMode.IsCwOn)
                    {                        
                        CommonRFAccess.CwMode = false;
                        CommonRFAccess.CwFrequency = ChannelComponents.CwMode.CwFrequency;
                        CommonRFAccess.StartFrequency = ChannelComponents.FrequencySweep.StartFreq;
                        CommonRFAccess.StopFrequency = ChannelComponents.FrequencySweep.StopFreq;
                        CommonRFAccess.CalSweepType = ChannelSweepType;
                    }
                    else // CW Mode
                    {
                        CommonRFAccess.CwMode = true;
                        CommonRFAccess.CwFrequency = ChannelComponents.CwMode.CwFrequency;
                        CommonRFAccess.StartFrequency = ChannelComponents.FrequencySweep.StartFreq;
                        CommonRFAccess.StopFrequency = ChannelComponents.FrequencySweep.StopFreq;
                        CommonRFAccess.CalSweepType = ChannelSweepType;
                    }
                    break;
                case SweepTypeEnum.Segmented:
                    CommonRFAccess.CwMode = false;
                    CommonRFAccess.StartFrequency = SegSweep.Start;
                    CommonRFAccess.StopFrequency = SegSweep.Stop;
                    CommonRFAccess.CalSweepType = ChannelComponents.ApplicationConfiguration.ActiveSweepType;
                    break;
                case SweepTypeEnum.IndexBased:
                    CommonRFAccess.CwMode = false;
                    double maxFreq = 0;
                    double minFreq = 0;
                    ((IndexBaseSegmentedSweep)SegSweep.IndexBased).GetMaxMinFreqInList(ref maxFreq, ref minFreq);
                    CommonRFAccess.StartFrequency = minFreq;
                    CommonRFAccess.StopFrequency = maxFreq;                    
                    CommonRFAccess.CalSweepType = ChannelComponents.ApplicationConfiguration.ActiveSweepType;
                    break;
                case SweepTypeEnum.Power:
                    CommonRFAccess.CwMode = false;
                    // A power sweep runs at one frequency, so that frequency is used as both the
                    // start and the stop.
                    CommonRFAccess.StartFrequency = PowerSweep.FrequencyUsed;
                    CommonRFAccess.StopFrequency = PowerSweep.FrequencyUsed;                    
                    CommonRFAccess.CalSweepType = SweepTypeEnum.Power;
                    break;
                default:
                    return;
            }            
        }
        #endregion

        internal void SetActionNeeded(ushort action)
        {
            CalActionNeeded.SetOn(action);
            CheckNeededAction();
        }
        #region Common RF Cal Access

        internal IICommonRFCalParamAccess CommonRFAccess
        {
            get
            {
                return commonRFCalAcces;
            }
            set
            {
                commonRFCalAcces = value;
                // A null value is stored but gets no event handlers. Each non-null value has its
                // handlers added, so setting the same object twice adds them twice.
                if (commonRFCalAcces != null)
                {
                    commonRFCalAcces.RFCalMeasurementStateEvent += RFCalMeasurementChange;
                    commonRFCalAcces.RFCalStateChangeEvent += RFCalMeasurementChange;
                    // The access object is given the same ActionClass as this calibrator.
                    commonRFCalAcces.ActionClass = this.ActionClass;
                }
            }
        }        

        private void RFCalMeasurementChange(object sender, EventArgs e)
        {
            try
            {                
                // Both events are expected to carry a OneParamEventArg<bool>. Any other argument
                // type fails the cast here and is only logged.
                var valueArgs = (OneParamEventArg<bool>)e;
                // A true argument turns the applied cal off, so old correction is not applied to
                // data taken while a new standard is being measured.
                if (valueArgs.Arg1)
                {
                    //make sure we stop applying cals when we take a new measurement
                    CalStatus = false;
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in RFCalibrator RFCalMeasurementChange. ", ex);
            }
        }
        #endregion

        #region Working Property
        private IIRFCalBase InternalActiveCal
        {
            get
            {
                try
                {
                    IIRFCalBase retCal = null;
                    // For an LRL, LRM or SLRM method, the LRX cal is returned, or null if none
                    // exists. It does not fall back to another cal.
                    if(isLRXCal())
                    {
                        if (lrxCal != null)
                        {
                            retCal = lrxCal;
                        }                        
                    }
                    else
                    {
                        switch (CalMethod)
                        {
                            case CalMethod.SSS:
                                retCal = solxCal;
                                break;
                            case CalMethod.SSLT:
                                retCal = ssltCal;
                                break;
                            case CalMethod.SSST:
                                retCal = ssstCal;
                                break;
                            case CalMethod.ET:
                            case CalMethod.TET:                                
                                retCal = acCal;
                                break;
                            // Any method not listed here uses the SOLX cal.
                            default:
                                retCal = solxCal;
                                break;
                        }
                    }                    
                    return retCal;
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception in RFCalibrator.InternalActiveCal: ", e);
                    throw e;
                }
            }
        }

        /// <summary>
        /// This property proxies the current measurment from the common access method.
        /// </summary>
        internal CalMeasurementType CurrentMeasurement
        {
            get
            {
                return CommonRFAccess.CurrentMeasurement;
            }
            set
            {
                CommonRFAccess.CurrentMeasurement = value;
            }
        }

        internal int CalNumPoints
        {
            get
            {
                return CommonRFAccess.CalPoints;
            }
            set
            {
                CommonRFAccess.CalPoints = value;
            }
        }
         
        internal SweepTypeEnum CalSweepType
        {
            get
            {
                return CommonRFAccess.CalSweepType;
            }
            set
            {
                CommonRFAccess.CalSweepType = value;
            }
        }

        /// <summary>
        /// This property proxies the sweepcount from the common access method.
        /// </summary>
        internal int SweepCount
        {
            get
            {
                return CommonRFAccess.SweepCount;
            }
            set
            {
                CommonRFAccess.SweepCount = value;
            }
        }
        #endregion        
        #endregion

        #region -BufferBase-
         
        /// <summary>
        /// This method kicks the corerction by calling the BaseCal.PerformCorrection
        /// method.
        /// </summary>
        private void ApplyCalibration()
        {
            try
            {
                // NI 3-port and 4-port models always use the full correction and ignore the
                // flexible-cal setting.
                if ((SysCtrl.NIVNAModel == NIVNAModel.NiVNA3Port) || (SysCtrl.NIVNAModel == NIVNAModel.NiVNA4Port))
                {
                	// If it's an NI, just apply the normal cal, the App Messaging component will handle responses that were not measured
					BaseCal.PerformCorrection();
                }
                else 
                {                    
					if (FlexibleCal.FlexCalIsOn)
					{
						// TermsApplied is locked while it is checked and used, so it cannot change
						// between the AnyTermsApplied check and the correction. If no term is
						// applied, no correction runs.
						lock (FlexibleCal.TermsApplied)
						{
							if (FlexibleCal.AnyTermsApplied())
								BaseCal.PerformFlexCorrection(FlexibleCal.TermsApplied);
						}
					}
					else
					{
						BaseCal.PerformCorrection();
					}
                }
                
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception in RFCalibrator.ApplyCalibration: ", e);
                throw e;
            }
        }

        /// <summary>
        /// This method kicks mixed mode trace processing.
        /// </summary>
        private void PerformMixedModeProcessing()
        { 
            try
            {
                if (BaseCal != null)
                {
                    var trcCol = TraceCollection;   // BufferBase.TraceCollection 
                    for (int i = 0; i < trcCol.NumberOfDisplayTrace; i++)
                    {
                        // The loop stops at the first trace that is not displayed rather than
                        // skipping it, so displayed traces are expected to come first in the
                        // collection.
                        if (!trcCol[i].IsDisplay)
                            break;

                        // Each trace's Response is locked while its type is checked and it is
                        // transformed, the same locking used by the factory correction.
                        lock (trcCol[i].Response)
                        {
                            if (trcCol[i].Response is MixedModeResponse)
                            {
                                var rspName = trcCol[i].Response.ParamName;
                                var mixedMode = trcCol[i].MixedMode;
                                BaseCal.PerformMixedModeTransform(i);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteInfoToEventLog("Exception in RFCalibrator.PerformMixedModeProcessing: ", e);
                throw e;
            }
        }
		
        /// <summary>
        /// This method applies the current cal to the data, or handles the
        /// calibration measurement state when no cal is applied.
        /// </summary>
        public override void PerformProcessing()
        {
            try
            {
                // While a cal setup is being recalled, nothing is processed, so half-restored
                // settings are never applied to the data.
                if (inRecallCalSetup)
                {
                    return;
                }

                // Pending actions are handled before CalStatus is read, because CheckNeededAction
                // may change what this pass does.
                CheckNeededAction();
                if (CalStatus)
                {
                    ApplyCalibration();
                    AssignPostProcessBuffSparam();
                    // NI 3-port and 4-port models always copy the corrected data to the trace
                    // buffers. On other models with flexible cal on, the copy is made only if at
                    // least one term was applied.
                    if ((SysCtrl.NIVNAModel == NIVNAModel.NiVNA3Port) || (SysCtrl.NIVNAModel == NIVNAModel.NiVNA4Port))
                    {
                        AssignInOutBuffer();
                    }
                    else if (FlexibleCal.FlexCalIsOn)
                    {
                        if (FlexibleCal.AnyTermsApplied())
                        {
                            AssignInOutBuffer();
                        }
                    }
                    else
                    {
                        AssignInOutBuffer();
                    }
                }
                else if (InRFCalMeasurementState)
                {
                    // An abort request for the AC cal is handled before any collected data is
                    // looked at, so data from an aborted cal is never stored.
                    if (InternalActiveCal == acCal && acCal.AbortCalFlag)
                    {
                        acCal.ACCalAbort(false);
                    }
                    else if (DoneDataCollection)
                    {
                        // AfterSwap ends the measurement state and, unless a factory RF cal has
                        // been started, goes straight back to applying the factory correction.
                        if (CurrentMeasurement == CalMeasurementType.AfterSwap)
                        {
                            InRFCalMeasurementState = false;
                            if (!SysCtrl.FactoryCal.RFCal.CalStarted)
                            {
                                ValidateProcessingParam();
                                ApplyFactoryRFCal();
                            }
                        }
                        else if (InternalActiveCal == acCal)
                        {
                            CalMeasurementType measurementType = CurrentMeasurement;
                            if (acCal.ACStoreData)
                            {
                                SendMeasurementData(measurementType);
                            }
                            if (measurementType == CalMeasurementType.TrueThru || measurementType == CalMeasurementType.Thru)
                            {
                                // No need to wait for Thru Recip...
                                if (measurementType == CalMeasurementType.TrueThru)
                                {
                                    // A TrueThru result also marks the Thru measurement on this
                                    // port as done and sets its thru-recip bit, so no separate
                                    // reciprocal thru step is waited for.
                                    MeasurementsCompletedTable[CalMeasurementType.Thru].Measurement[CurrentMeasuredPort].IsDone = true;
                                    transMeasurementCompleteBitField[0].SetOn(DetermineThruRecipBitToSet(CurrentMeasuredPort));
                                }
                                else
                                {
                                    // A plain Thru counts as done only during the additional-thrus
                                    // step. Otherwise the auto-cal sequence still expects more
                                    // thru data on this port.
                                    var doStep = acCal.GetCurrentAutoCalStep();
                                    if (doStep == ACDoSteps.doAdditionalThrus)
                                    {
                                        MeasurementsCompletedTable[CalMeasurementType.Thru].Measurement[CurrentMeasuredPort].IsDone = true;
                                        transMeasurementCompleteBitField[0].SetOn(DetermineThruRecipBitToSet(CurrentMeasuredPort));
                                    }
                                }
                            }
                            // The measurement state is cleared before the next auto-cal step is
                            // started, so that the step can enter the measurement state again.
                            InRFCalMeasurementState = false;
                            acCal.doNextCalStep();                            
                        }
                        else if (CommonRFAccess.InTwoMeasurementsMode)
                        {                                                        
                            // The second-stage flag is raised only with the external ports test
                            // set on, and it is reset to false together with InTwoMeasurementsMode
                            // once the second stage has run.
                            if (SysConfig.IsExternalPortsTestSetOn)
                            {
                                inSecondStageMeasurement = true;
                            }
                            // The second-stage setup is done before PerformTwoMeasurements2ndStage
                            // runs, so that the second measurement uses the second-stage settings.
                            CommonRFAccess.SetStageForSecondMeasurement(false);                            
                            InternalActiveCal.PerformTwoMeasurements2ndStage();
                            CommonRFAccess.InTwoMeasurementsMode = inSecondStageMeasurement = false;
                        }
                        else
                        {
                            SendMeasurementData(CurrentMeasurement);
                            // The data is sent, the flag is set and completion is reported before
                            // the measurement state is cleared, so listeners see the measurement
                            // as finished before the state drops.
                            CommonRFAccess.SetLocalNIControlFlag();
                            InformCalMeasurementComplete(CurrentMeasurement, CurrentMeasuredPort, true);
                            InRFCalMeasurementState = false;
                        }
                    }
                }
                else if (!InRFCalMeasurementState && !SysCtrl.FactoryCal.RFCal.CalStarted)
                {
                    ValidateProcessingParam();
                    ApplyFactoryRFCal();
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception in RFCalibrator.Execute: ", e);
                throw e;
            }
        }

        private void ApplyFactoryRFCal()
        {
            try
            {
                if (BaseCal != null)
                {
                    if (IsRFFactoryCalBeingApplied)
                    {
                        // This holds one flag per S-parameter from vbrS11 through maxParamIndex,
                        // and every flag starts false. The list is larger when the external ports
                        // test set is on, because the range then runs up to vbrS80.
                        var termsApplied = new List<bool>();
                        ResponseEnum maxParamIndex = ResponseEnum.vbrS44;
                        if (SysConfig.IsExternalPortsTestSetOn)
                        {
                            // With the external ports test set on, more responses exist, so the
                            // flag list has to cover them or the indexing below would overrun it.
                            maxParamIndex = ResponseEnum.vbrS80;
                        }
                        for (var termIndex = ResponseEnum.vbrS11; termIndex <= maxParamIndex; termIndex++)
                        {
                            var val = false;
                            termsApplied.Add(val);
                        }

                        var trcCol = TraceCollection;   // BufferBase.TraceCollection                                                                                                           
                        for (var ii = 0; ii < trcCol.NumberOfDisplayTrace; ii++)
                        {
                            if (trcCol[ii].IsDisplay)
                            {
                                lock (trcCol[ii].Response)
                                {
                                    if (trcCol[ii].Response is SParameter)
                                    {
                                        var paramName = trcCol[ii].Response.ParamName;
                                        // The term index is the offset of the response from
                                        // vbrS11, so it is only valid while the S-parameter enum
                                        // values are contiguous from vbrS11 up to maxParamIndex. A
                                        // response beyond that range would index past the end of
                                        // termsApplied.
                                        var termIndex = paramName - ResponseEnum.vbrS11;
                                        // The factory correction for a response is run only once
                                        // per pass, even when several displayed traces show the
                                        // same S-parameter.
                                        if (!termsApplied[termIndex])
                                        {
                                            BaseCal.PerformFactoryCorrection(paramName);
                                            termsApplied[termIndex] = true;
                                        }

                                        var param = (SParameter)trcCol[ii].Response;
                                        lock (trcCol[ii].InOutData)
                                        {
                                            if (trcCol[ii].InOutData.Count > ProcessingParams.StopIndex)
                                            {
                                                for (int i = ProcessingParams.StartIndex; i <= ProcessingParams.StopIndex; i++)
                                                {
                                                    // Copies each point from StartIndex through
                                                    // StopIndex inclusive into both the displayed
                                                    // InOutData and the post-process buffer, so both
                                                    // hold the factory-corrected values. The bound check
                                                    // above only makes sure Count is greater than StopIndex
                                                    // before this copy runs.
                                                    trcCol[ii].InOutData[i] = ((SParameter)trcCol[ii].Response).CorrectedDataInterface.DataBuffer[i];
                                                    param.PostProcessDataInterface.DataBuffer[i] = param.CorrectedDataInterface.DataBuffer[i];
                                                }
                                            }
                                            else
                                            {
                                                MtELWrapper.WriteErrorToEventLog("Error, InoutData count is less than stopIndex -- RFCalibrator.");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged as information and then thrown again to the caller.
                MtELWrapper.WriteInfoToEventLog("Exception in RFCalibrator.AssignInOutBuffer: ", e);
                throw e;
            }
        }
        #endregion

        #region Working Methods
        internal bool NeedToCalculateMatchesForALRM()
        {
            // Matches for ALRM are calculated only for a super LRM, outside a thru update, and not
            // on NI device control.
            if (isSuperLRM() && !inThruUpdate && !SysCtrl.IsNiDeviceCtrl)
            {
                return true;
            }

            return false;
        }
        
        private bool isThreePortSingletonCalType()
        {            
            var isSingleton = false;
            if (CalType == CalType.FourPortThreePortLRXCal && isLRXCal())
            {
                if (LRXParams.LRXSubSetCollections.ThreePortCalType == LRXThreePortCalType.ThreePortSingletonCal)
                {
                    isSingleton = true;
                }
            }
            return isSingleton;
        }

        private bool isSuperLRM()
        {            
            var isSuperLrm = false;            
            if (isLRXCal())
            {
                if (lrxCal != null)
                {
                    // With an LRX cal present, the VBR1 subset is checked first.
                    if (isSuperLRM(lrxCal.LRXSubSetCollections[CalNum.VBR1]))
                    {
                        isSuperLrm = true;
                    }
                }
                if (CalType == CalType.FourPortThreePortLRXCal)
                {
                    if (lrxCal != null && lrxCal.LRXSubSetCollections.ThreePortCalType == LRXThreePortCalType.ThreePortSeparateCals)
                    {
                        if (lrxCal != null)
                        {
                            if (isSuperLRM(lrxCal.LRXSubSetCollections[CalNum.VBR2]))
                            {
                                isSuperLrm = true;
                            }
                        }   
                    }
                    else
                    {
                        if (lrxCal != null &&
                            lrxCal.LRXSubSetCollections[CalNum.VBR2].IsUsed &&
                            isSuperLRM(lrxCal.LRXSubSetCollections[CalNum.VBR2]))
                        {
                            isSuperLrm = true;
                        }
                    }
                }
            }

            return isSuperLrm;
        }

        private bool isSuperLRM(ILRXSubSet cal)
        {
            // A subset counts as super LRM if either of its two bands uses the SLRM method.
            if ((cal.Band1CalMethod == CalMethod.SLRM) ||
                    (cal.Band2CalMethod == CalMethod.SLRM))                    
            {
                return true;
            }                

            return false;
        }
                

        private bool isLRXCal()
        {
            if (CalMethod == CalMethod.LRL ||
                CalMethod == CalMethod.LRM ||
                CalMethod == CalMethod.SLRM)
            {
                return true;
            }
            return false;
        }
        private bool isLRXCal(CalMethod method)
        {
            if (method == CalMethod.LRL ||
                method == CalMethod.LRM ||
                method == CalMethod.SLRM)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// This method returns the correct isolation measurement bit field depending on the current port.
        /// </summary>
        /// <returns></returns>
        private CalTransMeasurementBitField.Flag DeterminIsolBitToSet()
        {
            var ret = CalTransMeasurementBitField.Flag.Clear;

            // The isolation bit is chosen from the current measured port. Any other port leaves it
            // as Clear.
            switch (CurrentMeasuredPort)
            {
                case CalPort.VBR12:
                    ret = CalTransMeasurementBitField.Flag.Isol12;
                    break;
                case CalPort.VBR13:
                    ret = CalTransMeasurementBitField.Flag.Isol13;
                    break;
                case CalPort.VBR23:
                    ret = CalTransMeasurementBitField.Flag.Isol23;
                    break;
                case CalPort.VBR14:
                    ret = CalTransMeasurementBitField.Flag.Isol14;
                    break;
                case CalPort.VBR24:
                    ret = CalTransMeasurementBitField.Flag.Isol24;
                    break;
                case CalPort.VBR34:
                    ret = CalTransMeasurementBitField.Flag.Isol34;
                    break;
            }
                return ret;
        }

        #endregion
	}
}
