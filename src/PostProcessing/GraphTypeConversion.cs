/*
 * Converts a trace's complex sweep data, read after the InOutDataAfterMFGC stage, into the values
 * of the chosen graph type, and does the same for the trace's memory data. PerformProcessing is
 * the entry point: it runs PerformConversion, then GenerateMemoryData, and on the last displayed
 * trace at the end of a sweep it calls FinalDataEndOfSweep. PerformConversion reads the phase
 * offset and unwrapping mode from the parent trace's scaling and sets a ±180° window around the
 * offset. It then dispatches on GraphType and runs the marker, statistic and limit steps. The
 * phase helpers share these fields, so they are valid only after PerformConversion or
 * PerformMemoryConversion has set them.
 */
using System;
using System.Collections.Generic;

using System.Threading;
using CenterSpace.NMath.Core;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.Utilities;

namespace VallaLio.Impl.PostProcessing
{
	[Serializable]
	internal partial class GraphTypeConversion : PostProcessingControlBase
	{
		/// <summary>
		/// Selects which conversion PerformConversion and PerformMemoryConversion run.
		/// </summary>
		private MTEnum.GraphTypeEnum graphType;
		/// <summary>
		/// Index into ChannelComponents.TraceCollection for the trace being converted.
		/// </summary>
		private MTEnum.TraceEnum traceNum;
		private IFinalData finalData;
		private IFinalData memoryData;
		private IFinalData gateData;
		/// <summary>
		/// Request flag for a memory conversion; it is cleared by GenerateMemoryData after one
		/// attempt.
		/// </summary>
		private bool calculateMemoryData;
		private List<FloatComplex> memoryInOutBuf;
		private IIParentTrace parentTrace;
		/// <summary>
		/// Set at the start of each conversion; the phase window bounds are derived from it.
		/// </summary>
		private float phaseOffset;
		/// <summary>
		/// phaseOffset + 180 and phaseOffset - 180; used to fold wrapped phase values into a 360°
		/// window around the offset.
		/// </summary>
		private double upperBound;
		private double lowerBound;
		/// <summary>
		/// Copied from Scaling.PhaseUnWrappingMode in PerformConversion only; memory conversions
		/// reuse the last value.
		/// </summary>
		private bool applyPhaseUnWrapping;

		#region Private Methods


		private bool ApplyPhaseUnWrapping
		{
			get { return applyPhaseUnWrapping; }
			set { applyPhaseUnWrapping = value; }
		}

		#endregion
		
		#region Public Methods

		internal IIParentTrace ParentTrace
		{
			get { return parentTrace; }
			set { parentTrace = value; }
		}

		public List<FloatComplex> MemoryInOutBuf
		{
			get { return memoryInOutBuf; }
			set { memoryInOutBuf = value; }
		}

		public bool CalculateMemoryData
		{
			get
			{
				// Reports false while ActionClass.WaitForRegeneratePC is set, whatever the stored
				// flag says, so no memory conversion runs during that wait.
				bool rc = calculateMemoryData;
				if (ActionClass.WaitForRegeneratePC)
				{
					rc = false;
				}
				return rc;
			}
			set
			{
				calculateMemoryData = value;
			}
		}

		/// <summary>
		/// Scales the processed range of InOutDataAfterMFGC in place: each point whose GainSetting
		/// entry equals 1 is divided by 1000, and every other point is left unchanged.
		/// </summary>
		private void CorrectSensitiveData()
		{
			ITrace currentTrace = ChannelComponents.TraceCollection[(int)TraceNum];
			List<FloatComplex> temp = currentTrace.InOutDataAfterMFGC;
			int start = StartProcessIndex;
			int stop = StopProcessIndex;
			IRatioData ratio = currentTrace.Response.DataInterface;
			List<UInt16> gainSetting = ratio.GainSetting;
			
			// The lock is taken on the same list the other conversions lock, so the scaling does
			// not interleave with them.
			lock (currentTrace.InOutDataAfterMFGC)
			{
				// Both bounds are inclusive; gainSetting must have at least stop + 1 entries.
				for (int i = start; i <= stop; i++)
				{
					if (gainSetting[i] == 1)
						temp[i] = FloatComplex.Divide(temp[i], (float)1000);
				}
			}
		}

		/// <summary>
		/// Constructor for graph type conversion.
		/// </summary>
		public GraphTypeConversion(IIParentTrace parentTrace)  : base(parentTrace.ActionClass)
		{
			// Only the first buffer of each parent buffer list is bound; MemoryInOutBuf is the
			// same list object the parent trace holds.
			this.parentTrace = parentTrace;
			MemoryInOutBuf = parentTrace.MemoryInOutBuf;
			FinalData = parentTrace.FinalDataBuffers[0];
			MemoryData = parentTrace.MemoryDataBuffers[0];
			GateData = parentTrace.GateDataBuffers[0];
			traceNum = parentTrace.TraceNum;
			IsATraceProcessing = true;
		}

		public IFinalData FinalData
		{
			get { return finalData; }
			set { finalData = value; }
		}

		public IFinalData MemoryData
		{
			get { return memoryData; }
			set { memoryData = value; }
		}

		public IFinalData GateData
		{
			get { return gateData; }
			set { gateData = value; }
		}

		public MTEnum.TraceEnum TraceNum
		{
			get { return traceNum; }
			set { traceNum = value; }
		}

		public MTEnum.GraphTypeEnum GraphType
		{
			get { return graphType; }
			set { graphType = value; }
		}

		/// <summary>
		/// Decides whether the current segment finishes the sweep; the rule depends on the sweep
		/// type and on the receiver calibration state.
		/// </summary>
		private bool CheckIfEndSweep()
		{
			bool rc = false;

			// EXIT_POINT - ON EVERY TRACE - ON SEGMENT OR COMPLETE SWEEP, AT END OF SWEEP
			if (ChannelComponents.ApplicationConfiguration.ActiveSweepType == SweepTypeEnum.Span && ChannelComponents.RcvrCalModule.InRcvrCalState)
			{
				// Span sweep in receiver calibration: the last data point alone ends the sweep.
				if (ProcessingParams.StopIndex == ActionClass.Datapoints - 1)
				{
					rc = true;
				}
			}
			else if (ChannelComponents.ApplicationConfiguration.ActiveSweepType == SweepTypeEnum.Span)
			{
				// Span sweep otherwise: both the power-sweep frequency index and the stop index
				// must be at their last position, so only the final frequency's last point counts.
				if (ProcessingParams.PwrSwpFreqIndex == ProcessingParams.DisplayNumPoints - 1 && 
					ProcessingParams.StopIndex == ActionClass.Datapoints - 1)
				{
					rc = true;
				}
			}
			else
			{
				// All other sweep types: the sweep ends when the stop index reaches the last
				// display point.
				if (ProcessingParams.StopIndex == ProcessingParams.DisplayNumPoints - 1)
				{
					rc = true;
				}
			}
			return rc;
		}

		private void SetCalculateTDGate(bool val)
		{
			ParentTrace.CalculateTDGate = val;
		}

		/// <summary>
		/// True only for the highest-numbered displayed trace, so the end-of-sweep call happens
		/// once per sweep rather than once per trace.
		/// </summary>
		private bool LastTrace()
		{
			if ((int)parentTrace.TraceNum == ChannelComponents.TraceCollection.NumberOfDisplayTrace - 1)
			{
				return true;
			}

			return false;
		}
		///// <summary>
		///// This is the abstract function that will be call by
		///// the base class to provide the concrete process to do the PostProcessing
		///// </summary>
		public override void PerformProcessing()
		{
			try
			{
				ITrace currentTrace = ChannelComponents.TraceCollection[(int)TraceNum];
				// An empty input list skips every conversion and only logs an error.
				if (currentTrace.InOutDataAfterMFGC.Count > 0)
				{
					// RegenerateMemoryTrace is cleared only after GenerateMemoryData, because
					// GenerateMemoryData reads it to force a memory conversion.
					if (parentTrace.RegenerateMemoryTrace)
					{
						PerformConversion();
						GenerateMemoryData();
						parentTrace.RegenerateMemoryTrace = false;
					}
					else
					{
						PerformConversion();
						GenerateMemoryData();
					}

					//EXIT_POINT - ON EVERY TRACE - ON SEGMENT OR COMPLETE SWEEP, AT END OF SWEEP
					// Not in the action class's reprocessing of the data shown (buffer reconfiguration, regeneration):
					// that is no new sweep, and would put the count of a two-direction sweep half a sweep ahead.
					if (CheckIfEndSweep() && LastTrace() && !ActionClass.LocalAction.AnyOn(Impl.ActionClass.ActionBitField.Flag.ReconfigureDataBuffer | Impl.ActionClass.ActionBitField.Flag.RegeneratePCFromZero))
					{
						processingParams.FinalDataEndOfSweep();
					}
				}
				else
					MtELWrapper.WriteErrorToEventLog("Error, InoutData count is less than stopIndex -- GraphTypeConversion."); 
			}
			catch (Exception ex)
			{
				// The exception is logged and then thrown again, so a failure here reaches the
				// caller, unlike the per-type conversions, which log and continue.
				MtELWrapper.WriteErrorToEventLog("Exception caught in PerformProcessing of Graphtype conversion for trace # :" + this.TraceNum, ex); 
				throw ex; //B496
			}
		}


		//B126, B34 - mem calc (divide or subtract ops) were done using before-MFGC display trace -- now done with post-MFGC, pre-S21S12 normalized
		private void GenerateMemoryData()
		{
			// Runs at most once per request: the flag is cleared afterwards even when the view
			// mode skips the conversion.
			if (CalculateMemoryData)
			{
				if (parentTrace.ViewTraceMode == ViewTraceEnum.Both || parentTrace.ViewTraceMode == ViewTraceEnum.MemoryOnly || parentTrace.ViewTraceMode == ViewTraceEnum.DataOnly || parentTrace.RegenerateMemoryTrace)
				{
					PerformMemoryConversion();
				}
				CalculateMemoryData = false;
			}
		}

		private void PerformConversion()
		{
			// The offset and window must be set before the dispatch, because the phase helpers
			// read them. Example: an offset of 90 gives a window from -90 to 270.
			phaseOffset = (float)ParentTrace.Scaling.PhaseOffset;

			applyPhaseUnWrapping = ParentTrace.Scaling.PhaseUnWrappingMode;

			upperBound = phaseOffset + 180;
			lowerBound = phaseOffset - 180;

			// Graph types missing from the switch write no formatted data, but the marker,
			// statistic and limit steps below still run.
			switch (GraphType)
			{
				case GraphTypeEnum.log_polar_MagPhase:
					PerformLogMagPhaseConversion();
					break;
				case GraphTypeEnum.log_mag:
					PerformLogMagConversion();
					break;
				case GraphTypeEnum.lin_phase:
					PerformPhaseConversion();
					break;
				case GraphTypeEnum.group_delay:
					PerformGroupDelayConversion();
					break;
				case GraphTypeEnum.lin_mag:
					PerformLinMagConversion();
					break;
				case GraphTypeEnum.lin_MagPhase:
					PerformLinMagAndPhaseConversion();
					break;
				case GraphTypeEnum.swr:
					PerformSwrConversion();
					break;
				case GraphTypeEnum.real:
					PerformRealConversion();
					break;
				case GraphTypeEnum.imaginary:
					PerformImagConversion();
					break;
				case GraphTypeEnum.Smith:
				case GraphTypeEnum.ReImag:
					PerformRealAndImagConversion();
					break;
				case GraphTypeEnum.PowerOut_Log:
				case GraphTypeEnum.PowerOut_Lin:
					PerformPowerOutConversion();
					break;
				case GraphTypeEnum.Yreal_one_path:
				case GraphTypeEnum.Yimag_one_path:
				case GraphTypeEnum.Yreal_two_path:
				case GraphTypeEnum.Yimag_two_path:
					PerformSmithAdmittanceRealImagConversion();
					break;
				case GraphTypeEnum.Zreal_one_path:
				case GraphTypeEnum.Zimag_one_path:
				case GraphTypeEnum.Zreal_two_path:
				case GraphTypeEnum.Zimag_two_path:
					PerformSmithImpedanceRealImagConversion();
					break;
				case GraphTypeEnum.Resistance_one_path:
				case GraphTypeEnum.Reactance_one_path:
				case GraphTypeEnum.Resistance_two_path:
				case GraphTypeEnum.Reactance_two_path:
					PerformImpedanceConversion();
					break;
				case GraphTypeEnum.log_polar_dB:
				case GraphTypeEnum.log_polar_lin:
					PerformLogPolarConversion();
					break;
				case GraphTypeEnum.lin_polar_dB:
				case GraphTypeEnum.lin_polar_lin:
					PerformLinPolarConversion();
					break;
			}
			// Markers, search, statistics and limits run after the formatted data has been
			// written, so they see the values of this pass.
			UpdateMarker();
			PerformMarkerSearch();
			UpdateStatistic();

			PerformLimitDetection();
			// In memory-only view with the Replace hold function, the memory buffer is copied into
			// both the data and the formatted data buffers.
			if ((parentTrace.ViewTraceMode == ViewTraceEnum.MemoryOnly) && (SysCtrl.ChannelCollection[ChanNum].Hold.Function == HoldFunctionEnum.Replace))
			{
				parentTrace.TraceBuffers.CopyFromTo(TraceDataBuffEnum.Memory, TraceDataBuffEnum.Data);
				parentTrace.TraceBuffers.CopyFromTo(TraceDataBuffEnum.Memory, TraceDataBuffEnum.DataFmt);
			}
		}
		// Memory data is store in 2 forms: formatted data (as opposed to formatted graph type),
		// and in and out data after MFGC
		private void PerformMemoryConversion()
		{
			// Sets the phase window again but not applyPhaseUnWrapping, which keeps the value from
			// the last PerformConversion.
			phaseOffset = ParentTrace.Scaling.PhaseOffset;
			upperBound = phaseOffset + 180;
			lowerBound = phaseOffset - 180;


			// A memory trace recalled in formatted form is not converted again, which keeps the
			// recalled values.
			if (!ParentTrace.MemoryFormattedRecalled)
			{
				switch (GraphType)
				{
					case GraphTypeEnum.log_polar_MagPhase:
						PerformMemoryLogMagPhaseConversion();
						break;
					case GraphTypeEnum.log_mag:
						PerformMemoryLogMagConversion();
						break;
					case GraphTypeEnum.lin_phase:
						PerformMemoryPhaseConversion();
						break;
					case GraphTypeEnum.group_delay:
						PerformMemoryGroupDelayConversion();
						break;
					case GraphTypeEnum.lin_mag:
						PerformMemoryLinMagConversion();
						break;
					case GraphTypeEnum.lin_MagPhase:
						PerformMemoryLinMagAndPhaseConversion();
						break;
					case GraphTypeEnum.swr:
						PerformMemorySwrConversion();
						break;
					case GraphTypeEnum.real:
						PerformMemoryRealConversion();
						break;
					case GraphTypeEnum.imaginary:
						PerformMemoryImagConversion();
						break;
					case GraphTypeEnum.Smith:
					case GraphTypeEnum.ReImag:
						PerformMemoryRealAndImagConversion();
						break;
					case GraphTypeEnum.PowerOut_Log:
					case GraphTypeEnum.PowerOut_Lin:
						PerformMemoryPowerOutConversion();
						break;
					case GraphTypeEnum.Yreal_one_path:
					case GraphTypeEnum.Yimag_one_path:
					case GraphTypeEnum.Yreal_two_path:
					case GraphTypeEnum.Yimag_two_path:
						PerformMemorySmithAdmittanceRealImagConversion();
						break;
					case GraphTypeEnum.Zreal_one_path:
					case GraphTypeEnum.Zimag_one_path:
					case GraphTypeEnum.Zreal_two_path:
					case GraphTypeEnum.Zimag_two_path:
						PerformMemorySmithImpedanceRealImagConversion();
						break;
					case GraphTypeEnum.Resistance_one_path:
					case GraphTypeEnum.Reactance_one_path:
					case GraphTypeEnum.Resistance_two_path:
					case GraphTypeEnum.Reactance_two_path:
						PerformMemoryImpedanceConversion();
						break;
					case GraphTypeEnum.log_polar_dB:
					case GraphTypeEnum.log_polar_lin:
						PerformMemoryLogPolarConversion();
						break;
					case GraphTypeEnum.lin_polar_dB:
					case GraphTypeEnum.lin_polar_lin:
						PerformMemoryLinPolarConversion();
						break;
				}
			}
		}

		private ITrace GetCurrentTrace()
		{
			return ChannelComponents.TraceCollection[(int)TraceNum];
		}

		private void PerformLogMagConversion()
		{
			try
			{
				List<float> logMag = FinalData[FinalDataEnum.LogMag];
				ITrace currentTrace = ChannelComponents.TraceCollection[(int)TraceNum];
				List<FloatComplex> rawData = currentTrace.InOutDataAfterMFGC;
				int start = StartProcessIndex;
				int stop = StopProcessIndex;
				bool displayError;
				// TimedLock with a one-second timeout guards the input list while it is read.
				using (TimedLock timedLock = TimedLock.Lock(currentTrace.InOutDataAfterMFGC, new TimeSpan(0, 0, 1)))
				{
					displayError = DisplayDataErrorWarning();

					for (int i = start; i <= stop; i++)
					{
						// 10·log10(re² + im²) equals 20·log10|z|. Example: z = (0.1, 0) gives
						// 10·log10(0.01) = -20 dB. A zero sample gives -infinity, which
						// CheckIfNaNOrInfinity then handles.
						logMag[i] = 10f * NMathFunctions.Log10(rawData[i].Real * rawData[i].Real + rawData[i].Imag * rawData[i].Imag);
						CheckIfNaNOrInfinity(ref logMag, i, DataType.Data, displayError);
					}
				}
				// The time-domain gate is converted over the whole display range, and only when it
				// is shown, requested and present; clearing CalculateTDGate afterwards stops it
				// being recomputed on every segment.
				if (ParentTrace.HasGateShown && ParentTrace.CalculateTDGate && currentTrace.GateRawBuf.Count > 0)
				{
					PerformLogMagGateConversion(0, processingParams.DisplayNumPoints - 1, this.GateData,
						currentTrace.GateRawBuf);
					SetCalculateTDGate(false);
				}
				// The indices are stored before the data-ready event fires, so handlers see this
				// pass's range.
				FinalData.StartIndex = start;
				FinalData.StopIndex = stop;
				((FinalData)FinalData).FireDataReadyEvent(logMag, start, stop);
			}
			catch (Exception ex)
			{
				// Errors are logged and not rethrown, so PerformConversion goes on to the marker
				// and limit steps.
				MtELWrapper.WriteErrorToEventLog("Error in PerformLogMagConversion of GraphtypeConversion.cs" ,ex);
			}
		}

		/// <summary>
		/// Converts gate samples start..stop, both inclusive, to dB with the same formula as the
		/// data path, without NaN or infinity checks.
		/// </summary>
		private void PerformLogMagGateConversion(int start, int stop, IFinalData inputData, List<FloatComplex> rawData)
		{
			try
			{
				List<float> logMag = inputData[FinalDataEnum.LogMag];
				lock (rawData)
				{
					for (int i = start; i <= stop; i++)
					{
						logMag[i] = 10f * NMathFunctions.Log10(rawData[i].Real * rawData[i].Real + rawData[i].Imag * rawData[i].Imag);
					}
				}
				inputData.StartIndex = start;
				inputData.StopIndex = stop;
			}
			catch (Exception ex)
			{
				MtELWrapper.WriteErrorToEventLog("Error in PerformLogMagGateConversion of GraphtypeConversion.cs", ex); 
			}
		}

		/// <summary>
		/// Returns the dB value at the truncated index, from memory or live data. The bounds test
		/// uses data.RealValues.Count, and the method returns 0 when the index is beyond it.
		/// </summary>
		private float GetLogMagValue(float index, IFinalData data, bool useMem)
		{
			float yVal = 0;
			if ((int) index < data.RealValues.Count)
			{
				ITrace currentTrace = ChannelComponents.TraceCollection[(int) TraceNum];
				List<FloatComplex> temp = currentTrace.InOutDataAfterMFGC;
				if (useMem)
				{
					temp = currentTrace.MemoryRawBuf;
				}
				yVal = 10f * NMathFunctions.Log10(temp[(int) index].Real*temp[(int) index].Real + temp[(int) index].Imag*temp[(int) index].Imag);
			}
			return yVal;
		}

		/// <summary>
		/// Interpolates the two components separately, with the bool flag true and then false,
		/// before taking the power. The bound is checked against data.ImagValue.Count, and the
		/// method returns 0 when the index is beyond it.
		/// </summary>
		private float GetLogMagInterpolatedValue(float index, IFinalData data, bool useMem)
		{
			float yVal = 0;
			if ((int)index < data.ImagValue.Count)
			{
				ITrace currentTrace = ChannelComponents.TraceCollection[(int)TraceNum];
				List<FloatComplex> temp = currentTrace.InOutDataAfterMFGC;
				if (useMem)
				{
					temp = currentTrace.MemoryRawBuf;
				}
				float I = GetInterpolatedMrkrValue(index,temp,true); 
				float Q = GetInterpolatedMrkrValue(index,temp,false); 

				yVal = 10f * NMathFunctions.Log10(I * I + Q * Q);
			}
			return yVal;
		}

		private void PerformMemoryLogMagConversion()
		{
			try
			{
				List<float> logMag = MemoryData[FinalDataEnum.LogMag];
				List<FloatComplex> nonFmtData = MemoryInOutBuf;
				int start = 0;
				// Converts the whole memory buffer, capped to the output length. Example: 501
				// memory points and 401 output slots give stop = 400.
				int stop = MemoryInOutBuf.Count-1;
				if(stop > (logMag.Count - 1))
					stop = logMag.Count - 1;

				bool displayError = DisplayDataErrorWarning();

				for (int i = start; i <= stop; i++)
				{
					// no offset needed
					logMag[i] = 10f * NMathFunctions.Log10(nonFmtData[i].Real * nonFmtData[i].Real + nonFmtData[i].Imag * nonFmtData[i].Imag);
					CheckIfNaNOrInfinity(ref logMag, i, DataType.MemoryData, displayError);
				}
				MemoryData.StartIndex = start;
				MemoryData.StopIndex = stop;
			}
			catch (Exception ex)
			{
				MtELWrapper.WriteErrorToEventLog("Error in PerformMemoryLogMagConversion of GraphtypeConversion.cs" ,ex); 
			}
		}

		/// <summary>
		/// Unwraps phasein from srtindex + 1 to srtindex + npoints into a copy of unwrapped_old
		/// padded with zeros; entries up to srtindex are kept from unwrapped_old and seed the
		/// continuity.
		/// </summary>
		private List<double> unwrap(List<double> unwrapped_old, List<double> phasein, int srtindex, int npoints)
		{
			int phaseinChunkSize = unwrapped_old.Count;

			int endpt = srtindex + npoints;
			
			List<double> unwrapped = new List<double>(phaseinChunkSize);
			for (int j = 0; j < unwrapped_old.Count; j++)
			{
				unwrapped.Add(unwrapped_old[j]);
			}

			if (unwrapped.Count < phasein.Count)
			{
				int numWraps = phasein.Count - unwrapped.Count;
				for (int k = 0; k < numWraps; k++)
				{
					unwrapped.Add(0.0);
				}
			}

			// Each point is moved by 2π steps until it is within π of the previous unwrapped
			// point. Example: the previous point is 3.0 and the next is -3.0; the difference of 6
			// exceeds π, so 2π is added, giving 3.283.
			for (int i = srtindex + 1; i <= endpt; i++)
			{
				unwrapped[i] = phasein[i];
				if (Math.Abs(unwrapped[i - 1] - unwrapped[i]) > Math.PI)
				{
					if (unwrapped[i - 1] > phasein[i])
					{
						while (Math.Abs(unwrapped[i - 1] - unwrapped[i]) > Math.PI)
						{
							unwrapped[i] = unwrapped[i] + 2 * Math.PI;
						}
					}
					else
						while (Math.Abs(unwrapped[i - 1] - unwrapped[i]) > Math.PI)
						{
							unwrapped[i] = unwrapped[i] - 2 * Math.PI;
						}

				}
			}
			return unwrapped;
		}

		/// <summary>
		/// Unwraps the whole list in one pass and also rewrites phasein in place, so each
		/// comparison is against the already corrected previous point. The first value is kept
		/// unchanged, and an empty list throws.
		/// </summary>
		private List<double> unwrap(List<double> phasein)
		{
			int numPts = phasein.Count;
			
			List<double> unwrapped = new List<double>(numPts);
			unwrapped.Add(phasein[0]);

			for (int i = 1; i < numPts; i++)
			{
				if (Math.Abs(phasein[i - 1] - phasein[i]) > Math.PI)
				{
					if (phasein[i - 1] > phasein[i])
					{
						while (Math.Abs(phasein[i - 1] - phasein[i]) > Math.PI)
						{
							phasein[i] = phasein[i] + 2 * Math.PI;
						}
					}
					else
						while (Math.Abs(phasein[i - 1] - phasein[i]) > Math.PI)
						{
							phasein[i] = phasein[i] - 2 * Math.PI;
						}
				}
				unwrapped.Add(phasein[i]);
			}
			return unwrapped;
		}

		/// <summary>
		/// Unwraps in radians and writes degrees for start..stop. When start is not 0, the unwrap
		/// restarts at index 0 so earlier points keep their continuity.
		/// </summary>
		private void HandlePhaseWrappingByChunks(List<float> phaseValues, List<FloatComplex> rawData, ITrace currentTrace, int start, int stop)
		{
			bool displayError = DisplayDataErrorWarning();

			if (ApplyPhaseUnWrapping)
			{
				List<double> unwrapped = new List<double>();
				int chunkSize = stop - start;
				// With a single point, chunkSize is 0 and unwrapping mode writes nothing.
				if (chunkSize > 0)
				{
					List<double> phases = new List<double>(chunkSize);
					// Phases are read from index 0, not from start, so rawData must hold at least
					// stop + 1 points.
					for (int i = 0; i <= stop; i++)
					{
						phases.Add(NMathFunctions.Arg(rawData[i]));
					}

					if (start == 0)
					{
						unwrapped = unwrap(phases, phases, start, chunkSize);
					}
					else
					{
						unwrapped = unwrap(phases, phases, 0, stop);
					}

					for (int i = 0; i <= chunkSize; i++)
					{
						phaseValues[i + start] = (float)(unwrapped[i + start] * 180.0 / Math.PI);
						CheckIfNaNOrInfinity(ref phaseValues, i + start, DataType.Data, displayError);
					}
					return;
				}
			}
			else
			{
				for (int i = start; i <= stop; i++)
				{
					// 57.29578 is 180/π. Atan2 gives a value from -180° to 180°, which is then
					// folded into the offset window. Example: with an offset of 90 the lower bound
					// is -90, so -120 becomes 240.
					phaseValues[i] = 57.29578f * NMathFunctions.Atan2(rawData[i].Imag, rawData[i].Real);
					if (phaseOffset > 0.0 && phaseValues[i] < lowerBound)
					{
						phaseValues[i] += 360;
					}
					else if (phaseOffset < 0.0 && phaseValues[i] > upperBound)
					{
						phaseValues[i] -= 360;
					}
					CheckIfNaNOrInfinity(ref phaseValues, i, DataType.Data, displayError);
				}
			}
		}

		private void HandlePhaseWrapping_fullSweep(List<float> phaseValues, List<FloatComplex> rawData, ITrace currentTrace, int start, int stop)
		{
			bool displayError = DisplayDataErrorWarning();

			if (ApplyPhaseUnWrapping)
			{
				List<double> unwrapped = new List<double>();
				// this should be all at once for large data sets here - no need to accumulate
				// as may have to go all way back and then forward (if off in middle to start)
				if (stop == processingParams.ApplicationNumPoints - 1)
				{
					ChannelComponents.InformClientOfDisplayMessage("Perform phase wrapping.",
															   DisplayInfoType.LongProcessingStart);
					int chunkSize = stop - start;
					if (chunkSize > 0)
					{
						List<double> phases = new List<double>(chunkSize);
						// Reads and writes indices 0 through stop - start, so the positions line
						// up with the sweep only when start is 0.
						for (int i = 0; i <= chunkSize; i++)
						{
							phases.Add(NMathFunctions.Arg(rawData[i]));
						}
						unwrapped = unwrap(phases); // all are at once here - no accumulation needed

						for (int i = 0; i <= chunkSize; i++)
						{
							unwrapped[i] = unwrapped[i] * 180.0 / Math.PI;
						}

						for (int i = 0; i <= chunkSize; i++)
						{
							phaseValues[i] = (float)unwrapped[i];
							CheckIfNaNOrInfinity(ref phaseValues, i, DataType.Data, displayError);
						}
						unwrapped = null;
						return;
					}
				}
			}
			else
			{
				for (int i = start; i <= stop; i++)
				{
					phaseValues[i] = 57.29578f * NMathFunctions.Atan2(rawData[i].Imag, rawData[i].Real);
					if (phaseOffset > 0.0 && phaseValues[i] < lowerBound)
					{
						phaseValues[i] += 360;
					}
					else if (phaseOffset < 0.0 && phaseValues[i] > upperBound)
					{
						phaseValues[i] -= 360;
					}
					CheckIfNaNOrInfinity(ref phaseValues, i, DataType.Data, displayError);
				}
			}
		}

		/// <summary>
		/// Computes phase in degrees for the live data. In unwrapping mode it recomputes every
		/// point 0..stop whatever start is, and with stop = 0 it writes nothing; otherwise it uses
		/// the windowed Atan2 path over start..stop.
		/// </summary>
		private void HandlePhaseCalculations(List<float> phaseValues, List<FloatComplex> rawData, int start, int stop, bool displayWarning)
		{
			if (ApplyPhaseUnWrapping)
			{
				List<double> unwrapped = new List<double>();
				// this should be all at once for large data sets here - no need to accumulate
				// as may have to go all way back and then forward (if off in middle to start)
				int chunkSize = stop;
				if (chunkSize > 0)
				{
					List<double> phases = new List<double>(chunkSize);
					for (int i = 0; i <= stop; i++)
					{
						phases.Add(NMathFunctions.Arg(rawData[i]));
					}
					unwrapped = unwrap(phases);  // all are at once here - no accumulation needed

					for (int i = 0; i <= stop; i++)
					{
						unwrapped[i] = unwrapped[i] * 180.0 / Math.PI;
					}
					for (int i = 0; i <= stop; i++)
					{
						phaseValues[i] = (float)unwrapped[i];
						CheckIfNaNOrInfinity(ref phaseValues, i, DataType.Data, displayWarning);
					}
					unwrapped = null;
					return;
				}
			}
			else
			{
				for (int i = start; i <= stop; i++)
				{
					phaseValues[i] = 57.29578f * NMathFunctions.Atan2(rawData[i].Imag, rawData[i].Real);
					if (phaseOffset > 0.0 && phaseValues[i] < lowerBound)
					{
						phaseValues[i] += 360;
					}
					else if (phaseOffset < 0.0 && phaseValues[i] > upperBound)
					{
						phaseValues[i] -= 360;
					}
					CheckIfNaNOrInfinity(ref phaseValues, i, DataType.Data, displayWarning);
				}
			}
		}

		/// <summary>
		/// Same unwrapping as HandlePhaseCalculations; with unwrapping off it leaves phaseValues
		/// unchanged.
		/// </summary>
		private void ApplyPhaseWrappingIfNeeded(List<float> phaseValues, List<FloatComplex> rawData, int start, int stop, bool displayWarning)
		{
			if (ApplyPhaseUnWrapping)
			{
				List<double> unwrapped = new List<double>();
				// this should be all at once for large data sets here - no need to accumulate
				// as may have to go all way back and then forward (if off in middle to start)
				int chunkSize = stop;
				if (chunkSize > 0)
				{
					List<double> phases = new List<double>(chunkSize);
					for (int i = 0; i <= stop; i++)
					{
						phases.Add(NMathFunctions.Arg(rawData[i]));
					}
					unwrapped = unwrap(phases);  // all are at once here - no accumulation needed

					for (int i = 0; i <= stop; i++)
					{
						unwrapped[i] = unwrapped[i] * 180.0 / Math.PI;
					}
					for (int i = 0; i <= stop; i++)
					{
						phaseValues[i] = (float)unwrapped[i];
						CheckIfNaNOrInfinity(ref phaseValues, i, DataType.Data, displayWarning);
					}
					unwrapped = null;
				}
			}
		}

		/// <summary>
		/// Like the five-argument overload, but the written values are not passed through
		/// CheckIfNaNOrInfinity.
		/// </summary>
		private void ApplyPhaseWrappingIfNeeded(List<float> phaseValues, List<FloatComplex> rawData, int start, int stop)
		{
			if (ApplyPhaseUnWrapping)
			{
				List<double> unwrapped = new List<double>();
				int chunkSize = stop;
				if (chunkSize > 0)
				{
					List<double> phases = new List<double>(chunkSize);
					for (int i = 0; i <= stop; i++)
					{
						phases.Add(NMathFunctions.Arg(rawData[i]));
					}
					unwrapped = unwrap(phases); 

					for (int i = 0; i <= stop; i++)
					{
						unwrapped[i] = unwrapped[i] * 180.0 / Math.PI;
					}
					for (int i = 0; i <= stop; i++)
					{
						phaseValues[i] = (float)unwrapped[i];
					}
					unwrapped = null;
				}
			}
		}

		private void PerformPhaseConversion()
		{
			try
			{
				List<float> phasePt = FinalData[FinalDataEnum.Phase];
				ITrace currentTrace = ChannelComponents.TraceCollection[(int)TraceNum];
				List<FloatComplex> rawData = currentTrace.InOutDataAfterMFGC;
				int start = StartProcessIndex;
				int stop = StopProcessIndex;
				// Unlike the log-magnitude path, the input list is not locked here.
				HandlePhaseCalculations(phasePt, rawData, start,
										stop, DisplayDataErrorWarning());
				// The gate phase is converted over the whole display range, and CalculateTDGate is
				// cleared afterwards so this happens once per request.
				if (ParentTrace.HasGateShown && ParentTrace.CalculateTDGate && currentTrace.GateRawBuf.Count > 0)
				{
					PerformPhaseGateConversion(0, processingParams.DisplayNumPoints - 1, this.GateData,
						currentTrace.GateRawBuf);
					SetCalculateTDGate(false);
				}
				FinalData.StartIndex = start;
				FinalData.StopIndex = stop;
				((FinalData)FinalData).FireDataReadyEvent(phasePt, start, stop);
			}
			catch (Exception ex)
			{
				// Errors are logged and not rethrown, so the rest of PerformConversion still runs.
				MtELWrapper.WriteErrorToEventLog("Error in PerformPhaseConversion of GraphtypeConversion.cs" ,ex); 
			}
		}

		#endregion
	}
}
