/*
 * Builds the ordered list of calibration steps that a calibration run will walk through. Each
 * ICalSteps class fills a caller-supplied ACDoSteps array from index 0, passing a running index
 * iStep by ref to private helpers that each append a fixed group of steps. At the end it stores
 * the step count in CalStepsData.Step and writes DoneCalSteps at that index. CalStepsData must be
 * assigned before PrepareSteps is called. The four-port class lets CalStepsTwoPortWithTestSet
 * build the base sequence, then appends extra thru steps for included transmission ports.
 */
using System.Collections.Generic;
using ObneTec;
using ObneTec.PostProcessing.Calibration;

namespace VallaLio.Impl.PostProcessing.Calibration
{
	/// <summary>
	/// This class has the specific steps required for 
	/// CalTwoPortNoTestSet
	/// </summary>
	public class CalStepsTwoPortNoTestSet : ICalSteps
	{
		private RFCalAC m_RFCalAC;
		private ICalStepsData m_ifCalStepsData;
		public ICalStepsData CalStepsData {
			get { return m_ifCalStepsData; }
			set { m_ifCalStepsData = value; }
		} 
		
		/// <summary>
		/// Only TwoPortModular changes the sequence, by adding isolation steps at the end.
		/// </summary>
		MTEnum.NIVNAModel m_NIVNAModel = MTEnum.NIVNAModel.none;

		internal CalStepsTwoPortNoTestSet(RFCalAC rfCalAC, MTEnum.NIVNAModel enumNIVNAModel)
		{
			this.m_RFCalAC = rfCalAC;
			this.m_NIVNAModel = enumNIVNAModel;
		}

		/// <summary>
		/// The array must hold every step plus the DoneCalSteps marker, or an index will run past
		/// its end. Returns the step count, not counting the marker. For example, a TwoPort cal
		/// with no auto sense, no TRLOrient, no true thru, no adapter removal and a non-modular
		/// model gives doNoStep, six load/open/short steps and doTxx, so it returns 8 with
		/// DoneCalSteps at index 8.
		/// </summary>
		public int PrepareSteps(ref ACDoSteps[] doCalSteps)
		{
			int iStep = 0;    // first step is 0

			// Dereferences CalStepsData, so it fails if CalStepsData has not been set.
			m_ifCalStepsData.Step = 0; // just to be safe

			// the enumerator TooMany indicates that it is safe to assign
			//  white space at the end of doCalSteps.  iStep indicate the end
			//  of the path through doCalSteps. 
			for (int i = 0; i < doCalSteps.Length; i++)
				doCalSteps[i] = ACDoSteps.TooMany;


			// calibration starts at doNoStep

			iStep = 0;
			doCalSteps[iStep++] = ACDoSteps.doNoStep;

			// The helper adds orientation steps only when the method is also TRLOrient, so auto
			// sense alone adds nothing.
			if (m_ifCalStepsData.AutoSense)
				PrepareSteps(ref doCalSteps, ref iStep, m_ifCalStepsData.AutoSense);
			
			// Any other CalType adds no measurement steps, leaving only doNoStep and any orient or
			// isolation steps.
			switch (m_ifCalStepsData.CalType)
			{
				case MTEnum.CalType.TwoPort:
					PrepareStepsFullTwoPort(ref doCalSteps, ref iStep);
					break;

				case MTEnum.CalType.TwoPortForward:
					PrepareStepsOnePathTwoPortForward(ref doCalSteps, ref iStep);
					break;

				case MTEnum.CalType.TwoPortReverse:
					PrepareStepsOnePathTwoPortReverse(ref doCalSteps, ref iStep);
					break;
			}

			// Pre-isolation comes before isolation and is added only when true thru is used.
			if (m_NIVNAModel == MTEnum.NIVNAModel.TwoPortModular) {
                if ( m_ifCalStepsData.UseTrueThru )
				    doCalSteps[iStep++] = ACDoSteps.doPreIsolation;
				doCalSteps[iStep++] = ACDoSteps.doIsolation;
			}
			
			m_ifCalStepsData.Step = iStep;

			// The marker goes at index Step, one past the last real step.
			doCalSteps[m_ifCalStepsData.Step] = ACDoSteps.DoneCalSteps;

			return iStep;
		}

		
		private void PrepareSteps(ref ACDoSteps[] doCalSteps, ref int iStep, bool bAutoSense)
		{
			// Adds six orient steps, from pre-orient to post-orient, in this order.
			if (m_ifCalStepsData.AutoSense && m_ifCalStepsData.CalMethod == MTEnum.CalMethod.TRLOrient)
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
		/// Measures each standard on port A and then on port B, in the order load 1, open, short.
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
		/// These extra loads and thrus are measured only for TRLOrient.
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

		private void PrepareStepsFullTwoPort(ref ACDoSteps[] doCalSteps, ref int iStep)
		{
			MeasureLoad1OpenShortPortsAB(ref doCalSteps, ref iStep);
			// With true thru, the plain thru is replaced by the pre/true thru pair that is added
			// later.
			if (!m_ifCalStepsData.UseTrueThru)
				doCalSteps[iStep++] = ACDoSteps.doTxx;

			if (m_ifCalStepsData.CalMethod == MTEnum.CalMethod.TRLOrient)
				MeasureLoad23PortsABThru234(ref doCalSteps, ref iStep);	

			//Path4 Only
			if (m_ifCalStepsData.ACType == MTEnum.ACType.FourPortCorrected)
			{
				// Under adapter removal this extra thru is left out of both passes.
				if (!m_ifCalStepsData.AdapterRemoval)
					doCalSteps[iStep++] = ACDoSteps.doT4xx;
			}

			if (m_ifCalStepsData.UseTrueThru)
				PrepareUseTrueThruSteps(ref doCalSteps, ref iStep);
			
			//Adapter Removal Only
			if (m_ifCalStepsData.AdapterRemoval)
			{
				// Adapter removal runs a second full pass after a marker step and repeats the same
				// rules, apart from the four-port thru.
				doCalSteps[iStep++] = ACDoSteps.doAfterFirstCal;
				doCalSteps[iStep++] = ACDoSteps.continueAdapterRemovalCal;				
				MeasureLoad1OpenShortPortsAB(ref doCalSteps, ref iStep);

				if (!m_ifCalStepsData.UseTrueThru)
					doCalSteps[iStep++] = ACDoSteps.doTxx;
				
				if (m_ifCalStepsData.CalMethod == MTEnum.CalMethod.TRLOrient)
					MeasureLoad23PortsABThru234(ref doCalSteps, ref iStep);					

				if (m_ifCalStepsData.UseTrueThru)
					PrepareUseTrueThruSteps(ref doCalSteps, ref iStep);
			}
		}

		/// <summary>
		/// Forward path measures port A only and adds the L2/L3 loads instead of the full TRL set.
		/// </summary>
		private void PrepareStepsOnePathTwoPortForward(ref ACDoSteps[] doCalSteps, ref int iStep)
		{
			doCalSteps[iStep++] = ACDoSteps.doL1PortA;
			doCalSteps[iStep++] = ACDoSteps.doOPortA;
			doCalSteps[iStep++] = ACDoSteps.doSPortA;
		
			if (!m_ifCalStepsData.UseTrueThru)
				doCalSteps[iStep++] = ACDoSteps.doTxx;

			if (m_ifCalStepsData.CalMethod == MTEnum.CalMethod.TRLOrient)
			{
				doCalSteps[iStep++] = ACDoSteps.doL2PortA;
				doCalSteps[iStep++] = ACDoSteps.doL3PortA;
			}

			if (m_ifCalStepsData.ACType == MTEnum.ACType.FourPortCorrected)
				doCalSteps[iStep++] = ACDoSteps.doT4xx;

			if (m_ifCalStepsData.UseTrueThru)
			{
				doCalSteps[iStep++] = ACDoSteps.doPreTThru;
				doCalSteps[iStep++] = ACDoSteps.doTrueThru;
			}

		}

		/// <summary>
		/// Mirror of the forward path using port B.
		/// </summary>
		private void PrepareStepsOnePathTwoPortReverse(ref ACDoSteps[] doCalSteps, ref int iStep)
		{
			doCalSteps[iStep++] = ACDoSteps.doL1PortB;
			doCalSteps[iStep++] = ACDoSteps.doOPortB;
			doCalSteps[iStep++] = ACDoSteps.doSPortB;
		
			if (!m_ifCalStepsData.UseTrueThru)
				doCalSteps[iStep++] = ACDoSteps.doTxx;
			
			if (m_ifCalStepsData.CalMethod == MTEnum.CalMethod.TRLOrient)
			{
				doCalSteps[iStep++] = ACDoSteps.doL2PortB;
				doCalSteps[iStep++] = ACDoSteps.doL3PortB;
			}

			if (m_ifCalStepsData.ACType == MTEnum.ACType.FourPortCorrected)
				doCalSteps[iStep++] = ACDoSteps.doT4xx;

			if (m_ifCalStepsData.UseTrueThru)
			{
				doCalSteps[iStep++] = ACDoSteps.doPreTThru;
				doCalSteps[iStep++] = ACDoSteps.doTrueThru;
			}
		}

	}

	/// <summary>
	/// This class has the specific steps required for 
	/// CalFourPortCorrected
	/// </summary>
	public class CalStepsFourPort : ICalSteps
	{
		/// <summary>
		/// Builds the base two-port sequence to which this class appends its extra thrus.
		/// </summary>
		private CalStepsTwoPortWithTestSet       m_CalStepsTwoPortWithTestSet;
		private RFCalAC m_RFCalAC;
		private ICalStepsData m_ifCalStepsData;
		public ICalStepsData CalStepsData {
			get { return m_ifCalStepsData; }
			set { m_ifCalStepsData = value; }
		} 
	
		/// <summary>
		/// The delegate is made once here and reused on every PrepareSteps call.
		/// </summary>
		internal CalStepsFourPort(RFCalAC rfCalAC)
		{
			this.m_RFCalAC = rfCalAC;			
			m_CalStepsTwoPortWithTestSet = new CalStepsTwoPortWithTestSet(this.m_RFCalAC);
		}

		public int PrepareSteps(ref ACDoSteps[] doCalSteps)
		{
			int iStep = 0;    // first step is 0
			
			//The CalStepsTwoPortWithTestSet will maintain a calculated coefficient(CalType).
			//To use the CalStepsTwoPortWithTestSet(m_CalStepsTwoPortWithTestSet) the CalType must be passed.
			//and the AutoCalConfigColl indexed using the strongly typed CalXConfig enum
			m_ifCalStepsData.CalType = MTEnum.CalType.TwoPort;
			// Both objects share one data object, so the CalType written above replaces the
			// caller's value, and Step set by the delegate is visible here.
			m_CalStepsTwoPortWithTestSet.CalStepsData = m_ifCalStepsData;


			System.Collections.Generic.List<MTEnum.TransmissionPort> selectedP4Ports = new System.Collections.Generic.List<ObneTec.MTEnum.TransmissionPort>();

			// The ports active in Config1 and Config2 are excluded from extra thrus. This cast
			// fails if TrCalibrator is not an RFCalibrator.
			selectedP4Ports.Add(((RFCalibrator)this.m_RFCalAC.ChannelComponents.TrCalibrator).AutoCalConfigColl[MTEnum.CalXConfig.Config1].ActiveTransmissionPort);
			selectedP4Ports.Add(((RFCalibrator)this.m_RFCalAC.ChannelComponents.TrCalibrator).AutoCalConfigColl[MTEnum.CalXConfig.Config2].ActiveTransmissionPort);

			// The delegate has written DoneCalSteps at iStep. The next statement overwrites it
			// with TooMany so that appended steps continue from that index.
			iStep = m_CalStepsTwoPortWithTestSet.PrepareSteps(ref doCalSteps);

			//Set the end of the steps
			doCalSteps.SetValue(ACDoSteps.TooMany, iStep);


			//Determine if isolation cals are included, and add in the IncludedIsolations to the doCalSteps
			foreach(KeyValuePair<MTEnum.TransmissionPort, IThruRecipModel> kvp in m_RFCalAC.TransmissionPorts)
			{
				// Each included port outside the two selected ones adds two steps. With four
				// included ports, two of them selected, four steps are appended.
				if (kvp.Value.IsIncluded && kvp.Key != selectedP4Ports[0] && kvp.Key != selectedP4Ports[1])
				{
					PrepareUseAdditionalThruSteps(ref doCalSteps, ref iStep);
				}
			}

			
			//Finish up
			m_ifCalStepsData.Step = iStep;//Length of steps

			// Written after all appended thrus, so it replaces the terminator the delegate placed
			// earlier.
			doCalSteps[m_ifCalStepsData.Step] = ACDoSteps.DoneCalSteps;

			return iStep;
		}
		
		/// <summary>
		/// Adds one pre-thru and additional-thru pair per call.
		/// </summary>
		private void PrepareUseAdditionalThruSteps(ref ACDoSteps[] doCalSteps, ref int iStep)
		{
			doCalSteps[iStep++] = ACDoSteps.doPreTThru;
			doCalSteps[iStep++] = ACDoSteps.doAdditionalThrus;
		}
	}


}
