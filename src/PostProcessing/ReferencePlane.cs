/*
 * Holds one channel's reference-plane settings (line type, dielectric, microstrip and waveguide
 * parameters and per-port offsets) and applies the matching rotation to trace data during
 * post-processing. Setters and change handlers store the new value, call CallRotationSet so
 * BaseCal recomputes its rotation, then raise a change event tagged with channel number and
 * application name. PerformProcessing runs any rotation set deferred during recall, snapshots
 * displayed trace data into DataBeforeRefPlane, then rotates data through BaseCal when
 * ApplyRefNeeded reports a non-zero port offset. ReferencePortCollection keeps the ports in a list
 * indexed by the port enum cast to int, plus an active port. Both classes serialize their fields
 * under fixed names that their deserialization constructors read back.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using VallaLio.Impl.ActionClass;
using VallaLio.Impl.PostProcessing.Calibration;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.PostProcessing;
using ObneTec.PostProcessing.Calibration;
using ObneTec.VNAException;
using CenterSpace.NMath.Core;

#endregion

namespace VallaLio.Impl.PostProcessing
{
	#region Reference Plane

	/// <summary>
	/// This class provides the calculation for port extension, microstrip and waveguide.
	/// </summary>
	[Serializable]
	internal class ReferencePlane : PostProcessingControlBase, IReferencePlane, ISerializable
	{
		#region Private Member Fields

		/// <summary>
		/// Relative dielectric used when dielectricType is OTHER on Coax or Stripline lines; the
		/// OtherValue setter only accepts values above 0 and at most 9999.
		/// </summary>
		private double otherVal = 1;
		
		private MTEnum.DielectricEnum dielectricType;

		/// <summary>
		/// Selects where DielectricVal reads its value: a fixed table or otherVal for Coax and
		/// Stripline, waveguideParams for Waveguide, microstripParams for Microstrip.
		/// </summary>
		private LineType lineType = MTEnum.LineType.Coax;

		/// <summary>
		/// Neither constructor creates this collection; it comes from the ReferencePortCollection
		/// setter or from deserialization, and Initialize, SetToDefault, PerformProcessing and
		/// ApplyRefNeeded dereference it.
		/// </summary>
		private IReferencePortCollection referencePortCollection;
		
		private IMicroStripKit microstripParams;

		private IWaveguideModel waveguideParams;
		
		/// <summary>
		/// Set when CallRotationSet is reached during recall; PerformProcessing retries on its next
		/// run, and the flag clears only once BaseCal.RotatationSet has actually run.
		/// </summary>
		private bool needToCallRotationSet = false;

		#endregion

		#region Constructor
        
		#region normal constructor

		/// <summary>
		/// Creates a non-calibrated microstrip kit and default waveguide parameters and routes
		/// every one of their change events to one handler, so any edit reaches BaseCal and time
		/// domain.
		/// </summary>
		public ReferencePlane(IIActionClass action): base(action)
		{
			microstripParams = new MicrostripKit( CalKitConst.MicrostripKitId.NON_CALIBRATED, action.ChannelComponents.SysControl.CalKitAccess);
			waveguideParams = new WaveGuideParams();
			microstripParams.EffectiveDielectricEvent += microstripWaveguideParamChanged;
			microstripParams.ImpedanceEvent += microstripWaveguideParamChanged;
			microstripParams.StripWidthEvent += microstripWaveguideParamChanged;
			microstripParams.SubstrateDielectricEvent += microstripWaveguideParamChanged;
			microstripParams.SubstrateThicknessEvent += microstripWaveguideParamChanged;
			waveguideParams.CutOffFrequencyEvent += microstripWaveguideParamChanged;
			waveguideParams.DielectricEvent += microstripWaveguideParamChanged;
		}

		/// <summary>
		/// Rotation recompute and LineTypeChangeEvent happen only while the active line type uses
		/// these parameters. InformTDOfLineTypeParams repeats the same line-type check, so Coax and
		/// Stripline changes end with no effect.
		/// </summary>
		private void microstripWaveguideParamChanged(object sender, EventArgs e)
		{
			if (LineType == LineType.Microstrip || LineType == LineType.Waveguide)
			{
				this.CallRotationSet();
				if (LineTypeChangeEvent != null)
				{
					this.LineTypeChangeEvent(this, new ThreeParamEventArgs<LineType>(LineType, this.ChanNum, this.AppName));
				}
			}

			this.InformTDOfLineTypeParams();
		}
        
		#endregion

		#region deserialization constructor
		/// <summary>
		/// Reads the names GetObjectData writes. If any read throws, the error is logged and that
		/// field and every field after it keep their initial values.
		/// </summary>
		protected ReferencePlane(SerializationInfo info, StreamingContext context)
		{
			try
			{
				microstripParams = (IMicroStripKit)info.GetValue("MicrostripParams", typeof(IMicroStripKit));
				waveguideParams = (IWaveguideModel)info.GetValue("WaveguideParams", typeof(IWaveguideModel));
				this.referencePortCollection = (IReferencePortCollection)info.GetValue("ReferencePortCollection", typeof(IReferencePortCollection));
				this.dielectricType = (MTEnum.DielectricEnum)info.GetValue("DielectricType", typeof(MTEnum.DielectricEnum));
				this.otherVal = info.GetDouble("OtherVal");
				this.lineType = (MTEnum.LineType)info.GetValue("LineType", typeof(MTEnum.LineType));
			}
			catch (Exception exc)
			{
				MtELWrapper.WriteErrorToEventLog("error in Serialization of ReferencePlane.cs.", exc);
			}
		}
		#endregion

		#region ISerializable Members
		/// <summary>
		/// The six names must match the deserialization constructor; failures are logged, not
		/// rethrown, so the payload may be incomplete.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			try
			{
				info.AddValue("MicrostripParams", microstripParams);
				info.AddValue("WaveguideParams", waveguideParams);
				info.AddValue("ReferencePortCollection", this.referencePortCollection);
				info.AddValue("DielectricType", this.dielectricType);
				info.AddValue("OtherVal", otherVal);
				info.AddValue("LineType", lineType);
				
			}
			catch (Exception exc)
			{
				MtELWrapper.WriteErrorToEventLog("error in GetObjectData of ReferencePlane.cs", exc);
			}
		}
        
		#endregion
        
		#endregion

		/// <summary>
		/// Line type, dielectric and otherVal are copied straight into fields, so their change
		/// events do not fire here. Microstrip and waveguide go through the Assign methods, which
		/// raise WaveGuideMicrostripChangeEvent and, outside initialization, recompute rotation.
		/// </summary>
		internal void Initialize(ReferencePlane clone)
		{
			this.lineType = clone.lineType;
			this.dielectricType = clone.dielectricType;
			this.otherVal = clone.otherVal;

			this.AssignMicroStripParams(clone.MicroStripParams);
			this.AssignWaveGuideParams(clone.WaveGuideParams.Dielectric,clone.WaveGuideParams.CutOffFrequency);

			// Ports are matched by position 0 to clone count minus one, so this collection needs
			// at least as many ports as the clone, each of concrete type ReferencePort.
			for(int count=0;count<clone.ReferencePortCollection.Count;count++)
			{
				IReferencePort myPortClone=clone.ReferencePortCollection[(MTEnum.PortNumberEnum)count];
				IReferencePort myPort=this.ReferencePortCollection[(MTEnum.PortNumberEnum)count];
				((ReferencePort)myPort).InitializeFromClone(myPortClone);
			}

			// Assigned last, through the property, so IsActiveReferencePortChangeEvent fires after
			// all ports are copied.
			this.ReferencePortCollection.ActiveReferencePort=clone.ReferencePortCollection.ActiveReferencePort;
		}

		/// <summary>
		/// Resets to coax with air dielectric, otherVal 1, fresh microstrip and waveguide objects,
		/// every port up to the external-test-set maximum, and PORT1 active. No change events or
		/// rotation set are raised for the line type or dielectric. An exception is logged and
		/// swallowed, leaving a partial reset.
		/// </summary>
		internal void SetToDefault()
		{
			try
			{
				this.lineType = MTEnum.LineType.Coax;
				this.dielectricType = MTEnum.DielectricEnum.AIR_1_00065;
				this.otherVal = 1;
				this.microstripParams = new MicrostripKit(CalKitConst.MicrostripKitId.NON_CALIBRATED, channelComponents.SysControl.CalKitAccess);
				this.waveguideParams = new WaveGuideParams();

				for (int count = 0; count < SysConfig.MaxPortsAvailableWithExtTestSetIntVal; count++)
				{
					IReferencePort refPort = this.ReferencePortCollection[(MTEnum.PortNumberEnum)count];
					((ReferencePort)refPort).SetToDefault();
				}

				this.ReferencePortCollection.ActiveReferencePort = MTEnum.PortNumberEnum.PORT1;
			}
			catch(Exception exc)
			{
				MtELWrapper.WriteErrorToEventLog("Exception caught in SetToDefault of ReferencePlane.", exc);
			}
		}
        
		#region Public Event Handling
		/// <summary>
		/// The distance/time, loss and phase-offset events also carry the port. The other events
		/// carry only channel and application. WaveGuideMicrostripChangeEvent is raised with null
		/// arguments.
		/// </summary>
		public event EventHandler<ObneTec.PortRelatedParamEventArgs<double>> DistanceTimeChangeEvent;

		public event EventHandler<ObneTec.ThreeParamEventArgs<ObneTec.MTEnum.DielectricEnum>> DielectricChangeEvent;

		public event EventHandler<ObneTec.PortRelatedParamEventArgs<double>> LossChangeEvent;
		
		public event EventHandler<ObneTec.ThreeParamEventArgs<double>> OtherValChangeEvent;

		public event EventHandler<ObneTec.PortRelatedParamEventArgs<float>> PhaseOffsetChangeEvent;

		public event EventHandler<ObneTec.ThreeParamEventArgs<ObneTec.MTEnum.LineType>> LineTypeChangeEvent;

		public event EventHandler WaveGuideMicrostripChangeEvent;

		#endregion

		#region Public Methods

		/// <summary>
		/// Order matters: the deferred rotation set runs first, then the pre-rotation snapshot,
		/// then the rotation itself, so GetAutoDistance later sees unrotated data.
		/// </summary>
		public override void PerformProcessing()
		{
			try
			{
				if(this.needToCallRotationSet)
				{
					this.CallRotationSet();
				}

				// The break ends the scan at the first hidden trace, so later traces in the
				// collection get no snapshot.
				foreach(ITrace trace in TraceCollection)
				{
					if(!trace.IsDisplay)
					{
						break;
					}

					AssignRefPlaneBuffData(trace);
				}
			
				// True once the whole S-parameter set has been rotated as a block and copied back
				// into each S-parameter trace; the per-trace loop then skips those traces so they
				// are not rotated twice.
				bool inOutBuffH1calcul = false;
				// Block rotation needs the S-parameter application, an active calibration and at
				// least one non-zero port offset outside RF calibration.
				if(AppName == ApplicationEnum.SPARAMETER && ChannelComponents.TrCalibrator.CalStatus && this.ApplyRefNeeded())
				{
					
					this.BaseCal.RotationTransform(this.ChannelComponents.SparamData);
					AssignInOutBuffer();
					inOutBuffH1calcul = true;
				}
				foreach (ITrace trace in this.TraceCollection)
				{
					if (!trace.IsDisplay)
					{
						break;
					}

					if (ApplyRefNeeded())
					{
						// Non-S-parameter traces are always rotated one by one. S-parameter traces
						// are rotated one by one only when the block rotation did not run.
						if ((!(trace.Response is SParameter)) || (!inOutBuffH1calcul))
						{
							this.BaseCal.RotationTransform((int)trace.TraceNum);
						}
					}
				}
			}
			catch(Exception exc)
			{
				// Logs only the message text and does not rethrow, so a failed step leaves later
				// traces unprocessed for this pass.
				MtELWrapper.WriteErrorToEventLog("Error in Execute of Reference plane Transformation "+exc.Message);
			}
		}

		private void CallRotationTransform(int traceNum)
		{
			this.BaseCal.RotationTransform(traceNum);
		}

		/// <summary>
		/// For trace indexes below NumberOfDisplayTrace, copies the rotated S-parameter DataBuffer
		/// points StartIndex to StopIndex into each displayed trace's InOutData. It takes the
		/// Response lock before the InOutData lock. Exceptions are logged and rethrown to
		/// PerformProcessing.
		/// </summary>
		private void AssignInOutBuffer()
		{
			try
			{
				ITraceCollection traceCol = this.TraceCollection;
				for (int traceCount = 0; traceCount < traceCol.NumberOfDisplayTrace; traceCount++)
				{
					if (traceCol[traceCount].IsDisplay)
					{
						lock (traceCol[traceCount].Response)
						{
							if (traceCol[traceCount].Response is SParameter)
							{
								SParameter sparam = (SParameter)traceCol[traceCount].Response;
								lock (traceCol[traceCount].InOutData)
								{
									// InOutData must hold index StopIndex; with StopIndex 200 it
									// needs at least 201 entries, otherwise the trace is skipped
									// and logged.
									if (traceCol[traceCount].InOutData.Count > ProcessingParams.StopIndex)
									{
										for (int equIndex = ProcessingParams.StartIndex; equIndex <= ProcessingParams.StopIndex; equIndex++)
										{
											traceCol[traceCount].InOutData[equIndex] = sparam.PostProcessDataInterface.DataBuffer[equIndex];
										}
									}
									else
									{
										MtELWrapper.WriteErrorToEventLog("Error, InoutData count is less than stopIndex -- ReferencePlane.");
									}
								}
							}
						}
					}
				}
			}
			catch (Exception exc)
			{
				MtELWrapper.WriteInfoToEventLog("Exception in RFCalibrator.AssignInOutBuffer: ", exc);
				throw exc;
			}
		}

		/// <summary>
		/// Snapshots unrotated InOutData into DataBeforeRefPlane. Nothing is copied during recall
		/// or when InOutData cannot hold StopIndex. Only indexes 0 to 499 inside StartIndex to
		/// StopIndex are written: Start 0 and Stop 600 copy points 0 to 499.
		/// </summary>
		private void AssignRefPlaneBuffData(ITrace trace)
		{
			if(((SystemControl)SysCtrl).InRecallState)
			{
				return;
			}

			if (trace.InOutData.Count > processingParams.StopIndex)
			{
				if(!this.ChannelComponents.ApplicationConfiguration.IsPowerSweepSweptFreq)
				{
					for(int count=processingParams.StartIndex;count<=processingParams.StopIndex;count++)
					{
						if (count >= 0 && count < 500)
						{
							float real = trace.InOutData[count].Real;
							float imag = trace.InOutData[count].Imag;
							FloatComplex tempComplex = new FloatComplex(real, imag);
							((Trace)trace).DataBeforeRefPlane[count] = tempComplex;
						}
					}
				}
				else
				{
					// In a power sweep at a fixed frequency only point 0 is read and stored at the
					// sweep-frequency slot, and only when that slot lies between 0 and 499.
					if (this.StartProcessIndex == 0 && ProcessingParams.PwrSwpFreqIndex >= 0 && ProcessingParams.PwrSwpFreqIndex < 500)
					{
						float real = trace.InOutData[0].Real;
						float imag = trace.InOutData[0].Imag;
						FloatComplex tempComplex = new FloatComplex(real, imag);

						((Trace)trace).DataBeforeRefPlane[ProcessingParams.PwrSwpFreqIndex] = tempComplex;
					}
				}
			}
		}

		/// <summary>
		/// Returns false during RF calibration. Otherwise it returns true as soon as any port has a
		/// distance, time, phase offset or loss that is not exactly zero. An empty collection gives
		/// false.
		/// </summary>
		private bool ApplyRefNeeded()
		{
			bool reqApply = false;
			
			if(this.ChannelComponents.TrCalibrator.InRFCalState==true)
			{
				return false;
			}
			
			foreach(ReferencePort port in this.ReferencePortCollection)
			{
				if(port.Distance!=0 || port.Time!=0 || port.PhaseOffset!=0 ||  port.Loss!=0)
				{
					reqApply=true;
					break;
				}
			}
			return reqApply;
		}
        
		/// <summary>
		/// During recall it only sets the deferral flag. Without a BaseCal or during initialization
		/// it returns with the flag unchanged, so an earlier deferral stays pending.
		/// </summary>
		internal void CallRotationSet()
		{
			if (((SystemControl)SysCtrl).InRecallState)
			{
				this.needToCallRotationSet = true;
				return;
			}

			if (!this.channelComponents.isBaseCalNull && !this.SysCtrl.InitializationPhase && !((SystemControl)SysCtrl).InRecallState)
			{
				// Add a check. If it's out of index, re-assign to 0.
				if (ProcessingParams.PwrSwpFreqIndex > ProcessingParams.DisplayNumPoints-1)
				{
					ProcessingParams.PwrSwpFreqIndex = 0;
				}

				BaseCal.RotatationSet(this);

				this.needToCallRotationSet = false;
			}
		}

		
		#endregion

		#region BaseCal and Calibration

		/// <summary>
		/// Read from channelComponents on each access, so it follows whatever BaseCal module the
		/// channel currently holds.
		/// </summary>
		private Rendalor.Calibration.BaseCal BaseCal
		{
			get 
			{
				return channelComponents.BaseCalModule;
			}
		}

		#endregion

		#region Exposed Property


		/// <summary>
		/// Each port runs SetTimeWhenDielectricChange in collection order.
		/// </summary>
		private void RegenerateTimeBaseOnDielectric()
		{
			foreach(ReferencePort port in this.ReferencePortCollection)
			{
				port.SetTimeWhenDielectricChange();
			}
		}
        
		public MTEnum.DielectricEnum DielectricType
		{
			get
			{
				return this.dielectricType;	
			}
			
			// Ports are updated before CallRotationSet, so the rotation is computed after the port
			// times change. The event fires on every assignment, even with the same value.
			set
			{
				this.dielectricType = value;

				RegenerateTimeBaseOnDielectric();
				
				this.CallRotationSet();
				if(this.DielectricChangeEvent!=null)
				{
					this.DielectricChangeEvent(this, new ThreeParamEventArgs<ObneTec.MTEnum.DielectricEnum>(this.DielectricType,this.ChanNum, this.AppName));
				}
			}
		}

		/// <summary>
		/// Stored as given, with no null check; Initialize and SetToDefault cast its ports to
		/// ReferencePort.
		/// </summary>
		public IReferencePortCollection ReferencePortCollection
		{
			get
			{
				return referencePortCollection;
			}
			set
			{
				referencePortCollection = value;
			}
		}

		
		/// <summary>
		/// Accepts values in (0, 9999]: 9999 passes, while 0, negatives and 10000 fail.
		/// </summary>
		private bool validateOtherVal(double val)
		{
			bool rc=true;
			if(val<=0)
			{
				rc=false;
			}
			else if(val>9999)
			{
				rc=false;
			}
			return rc;
		}

		public double OtherValue
		{
			get 
			{
				return otherVal;
			}

			// An out-of-range value throws and leaves otherVal unchanged, but finally still raises
			// OtherValChangeEvent with the old value. Port times, rotation and
			// DielectricChangeEvent follow only when OTHER is the selected dielectric.
			set 
			{
				try
				{
					if(validateOtherVal(value)==false)
					{
						throw new VNAArgumentOutOfRangeException(ExceptionEnum.OutOfRange_Err, "Out of range, must be greater than 0 and less than 9999.","GenRange.");
					}

					otherVal = value;

					if(this.DielectricType == MTEnum.DielectricEnum.OTHER)
					{
						RegenerateTimeBaseOnDielectric();

						this.CallRotationSet();

						if(this.DielectricChangeEvent!=null)
						{
                            this.DielectricChangeEvent(this, new ThreeParamEventArgs<ObneTec.MTEnum.DielectricEnum>(this.DielectricType,this.ChanNum, this.AppName));
						}
					}
				}
				catch(VNAArgumentOutOfRangeException vae)
				{
					throw vae;
				}
				finally
				{
					if(this.OtherValChangeEvent!=null)
					{
						this.OtherValChangeEvent(this,new ThreeParamEventArgs<double>(otherVal,this.ChanNum, this.AppName));
					}
				}
			}
		}

		
		/// <summary>
		/// These three notifiers recompute the rotation before raising their port-tagged event.
		/// </summary>
		internal void InformClientOfTimeDistanceChange(MTEnum.PortNumberEnum port,double val)
		{
			this.CallRotationSet();

			if(this.DistanceTimeChangeEvent!=null)
			{
				this.DistanceTimeChangeEvent(this, new PortRelatedParamEventArgs<double>(val,this.ChanNum, this.AppName, port));
			}
		}

		internal void InformClientOfLossChange(MTEnum.PortNumberEnum port,double val)
		{
			this.CallRotationSet();
			if(this.LossChangeEvent!=null)
			{
				this.LossChangeEvent(this, new PortRelatedParamEventArgs<double>(val,this.ChanNum, this.AppName, port));
			}
		}

		internal void InformClientOfPhaseOffsetChange(MTEnum.PortNumberEnum port,float val)
		{
			this.CallRotationSet();

			if(this.PhaseOffsetChangeEvent!=null)
			{
				this.PhaseOffsetChangeEvent(this, new PortRelatedParamEventArgs<float>(val,this.ChanNum, this.AppName, port));
			}
		}

        
		/// <summary>
		/// Coax with TEFLON_2_10 gives 2.1, and Stripline with OTHER and otherVal 3.5 gives 3.5. A
		/// dielectric or line type not listed keeps the air value 1.000649.
		/// </summary>
		public double DielectricVal
		{
			get
			{
				double dielectric = 1.000649;
				switch (lineType)
				{
					case MTEnum.LineType.Coax:
					case MTEnum.LineType.Stripline:
						switch (dielectricType)
						{
							case MTEnum.DielectricEnum.AIR_1_00065:
								dielectric = 1.000649;
								break;
							case MTEnum.DielectricEnum.MICROPOROUS_TEFLON_1_69:
								dielectric = 1.69;
								break;
							case MTEnum.DielectricEnum.OTHER:
								dielectric = otherVal;
								break;
							case MTEnum.DielectricEnum.POLYETHYLENE_2_26:
								dielectric = 2.26;
								break;
							case MTEnum.DielectricEnum.TEFLON_2_10:
								dielectric = 2.1;
								break;
						}
						break;
					case MTEnum.LineType.Waveguide:
						dielectric = waveguideParams.Dielectric;
						break;
					case MTEnum.LineType.Microstrip:
						dielectric = microstripParams.EffectiveDielectric;
						break;
				}
				return dielectric;
			}
		}

		public ObneTec.PostProcessing.Calibration.IWaveguideModel WaveGuideParams
		{
			get
			{
				return waveguideParams;
			}
		}
		
		public ObneTec.PostProcessing.Calibration.IMicroStripKit MicroStripParams
		{
			get
			{
				return microstripParams;
			}
		}

		/// <summary>
		/// Applies only with the TimeDomain_002 option and a Microstrip or Waveguide line. Each
		/// time-domain trace in LOWPASS is switched OFF with one warning per call. LineTypeChanged
		/// is called on every trace's TimeDomain, which must be the concrete TimeDomain type.
		/// </summary>
		internal void CheckForTimeDomainTrace(MTEnum.LineType type)
		{
			if (SysConfig.OptionsAvailable.TimeDomain_002)
			{
				if (type == MTEnum.LineType.Microstrip || type == MTEnum.LineType.Waveguide)
				{
					//for each trace
					bool errorinformed = false;
					foreach (ITrace trace in this.TraceCollection)
					{
						if (trace.TimeDomainIsApply && trace.TimeDomain.DomainType == TDModeEnum.LOWPASS)
						{
							trace.TimeDomain.DomainType = TDModeEnum.OFF;
							if (!errorinformed)
							{
								this.ChannelComponents.InformClientOfDisplayMessage("LowPass not allow with selected linetype.", DisplayInfoType.WARNINFO);
								errorinformed = true;
							}
						}
                        ((TimeDomain)trace.TimeDomain).LineTypeChanged();
					}
				}
			}
		}

		/// <summary>
		/// Marks time-domain initialization as pending on each trace with time domain applied, only
		/// for Microstrip or Waveguide lines.
		/// </summary>
		internal void InformTDOfLineTypeParams()
		{
			if (LineType == MTEnum.LineType.Microstrip || LineType == MTEnum.LineType.Waveguide)
			{
				//for each trace
				foreach (ITrace trace in this.TraceCollection)
				{
					if (trace.TimeDomainIsApply)
					{
						((TimeDomain)trace.TimeDomain).SetPerformTDInitTrue();
					}
				}
			}
		}

		public MTEnum.LineType LineType
		{
			get
			{
				return lineType;
			}

			// There is no same-value check: every assignment reruns the time-domain check, the
			// rotation set and LineTypeChangeEvent.
			set
			{
				lineType = value;

				this.CheckForTimeDomainTrace(this.lineType);
				this.CallRotationSet();
				
				if(this.LineTypeChangeEvent!=null)
				{
					this.LineTypeChangeEvent(this,new ThreeParamEventArgs<ObneTec.MTEnum.LineType>(lineType,ChanNum, this.AppName));
				}
			}
		}

		/// <summary>
		/// Writes into the existing waveguide object and raises WaveGuideMicrostripChangeEvent.
		/// Rotation and time-domain updates are skipped during the initialization phase.
		/// </summary>
		internal void AssignWaveGuideParams(double dielectric, double cutOff)
		{
			
			
			waveguideParams.Dielectric = dielectric;
			waveguideParams.CutOffFrequency = cutOff;
			
			if(WaveGuideMicrostripChangeEvent!=null)
			{
				WaveGuideMicrostripChangeEvent(this,null);
			}

			if(!SysCtrl.InitializationPhase)
			{
				CallRotationSet();
				InformTDOfLineTypeParams();
			}
		}

		/// <summary>
		/// Copies five values from the given kit, which must be non-null, into the existing
		/// microstrip object, with the same event and initialization-phase rules as
		/// AssignWaveGuideParams.
		/// </summary>
		internal void AssignMicroStripParams(IMicroStripKit clone)
		{
			
			microstripParams.EffectiveDielectric = clone.EffectiveDielectric;
			microstripParams.Impedance = clone.Impedance;
			microstripParams.StripWidth = clone.StripWidth;
			microstripParams.SubstrateDielectric = clone.SubstrateDielectric;
			microstripParams.SubstrateThickness = clone.SubstrateThickness;
			
			if(WaveGuideMicrostripChangeEvent!=null)
			{
				WaveGuideMicrostripChangeEvent(this,null);
			}

			if(!SysCtrl.InitializationPhase)
			{
				CallRotationSet();
				InformTDOfLineTypeParams();
			}
		}

		/// <summary>
		/// Uses at most 500 points: a 201-point trace uses indexes 0 to 200. Returns 0 if an
		/// exception occurs before BaseCal computes a length.
		/// </summary>
		internal double GetAutoDistance(int traceNum)
		{
			double length = 0;
			try
			{
				int noOfpoints = 500;

				if (this.TraceCollection[traceNum].NumPoints < 500)
				{
					noOfpoints = this.TraceCollection[traceNum].NumPoints;
				}
                // In DIFF view or with intra-trace on, trace math is applied to DataBeforeRefPlane
                // in place for the length calculation. The first points are then restored from
                // dataSave, leaving the snapshot unchanged for later calls.
                if (this.TraceCollection[traceNum].TraceMath.ViewTraceMode == ViewTraceEnum.DIFF || 
                    this.TraceCollection[traceNum].IntraTrace.IntraTraceIsOn)
				{
					List<FloatComplex> dataSave = new List<FloatComplex>();
					List<FloatComplex> dataBef = ((Trace)this.TraceCollection[traceNum]).DataBeforeRefPlane;
					for (int index = 0; index < noOfpoints; index++)
					{
						dataSave.Add(dataBef[index]);		
					}
					((TraceMathOperation)this.TraceCollection[traceNum].TraceMath).PerformProcessing(((Trace)this.TraceCollection[traceNum]).DataBeforeRefPlane, 0, noOfpoints - 1);
					length = this.BaseCal.RotatationAutoLength(this, traceNum, ((Trace)this.TraceCollection[traceNum]).DataBeforeRefPlane);
					//Restore
					for (int index = 0; index < noOfpoints; index++)
					{
						dataBef[index] = dataSave[index];
					}
				}
				else
				{
					length = this.BaseCal.RotatationAutoLength(this, traceNum, ((Trace)this.TraceCollection[traceNum]).DataBeforeRefPlane);
				}
			}
			catch (Exception exc)
			{
				MtELWrapper.WriteErrorToEventLog("error calling GetAutoDistance.", exc);
			}
			return length;
		}
		#endregion
	}
	#endregion

	#region Reference Plane Port Collection
	/// <summary>
	/// Port list indexed by casting the port enum to int, plus an active port whose change raises
	/// IsActiveReferencePortChangeEvent.
	/// </summary>
	[Serializable]
	internal class ReferencePortCollection : IReferencePortCollection, ISerializable
	{
		public event EventHandler<OneParamEventArg<MTEnum.PortNumberEnum>> IsActiveReferencePortChangeEvent;

		#region Constructor

		#region normal constructor
		/// <summary>
		/// Leaves referencePorts null; the ReferencePorts setter must supply a list before Count,
		/// the indexer or enumeration are used.
		/// </summary>
		public ReferencePortCollection()
		{
		}
		#endregion

		#region deserialization constructor
		protected ReferencePortCollection(SerializationInfo info, StreamingContext context)
		{
			try
			{
				referencePorts = (List<IReferencePort>)info.GetValue("ReferencePorts", typeof(List<IReferencePort>));
				// Read in its own try, so a payload without an active port still loads the port
				// list, and activeReferencePort keeps its default enum value.
				try
				{
					this.activeReferencePort = (MTEnum.PortNumberEnum)info.GetValue("ActiveReferencePort", typeof(MTEnum.PortNumberEnum));
				}
				catch (Exception)
				{
	
				}
			}
			catch (Exception exc)
			{
				MtELWrapper.WriteErrorToEventLog("error in Serialization of ReferencePortCollection.cs.", exc);
			}
		}
		#endregion

        #region ISerializable Members
        /// <summary>
        /// Writes the names the deserialization constructor reads; errors are logged and swallowed.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
			try 
			{
				info.AddValue("ReferencePorts", this.referencePorts);
				try
				{
					info.AddValue("ActiveReferencePort", this.activeReferencePort);
				}
				catch (Exception)
				{
	
				}
			}
			catch (Exception exc )
			{
				MtELWrapper.WriteErrorToEventLog("error in GetObjectData of ReferencePortCollection.cs", exc);
			}
        }
		#endregion
		#endregion

		public List<IReferencePort> ReferencePorts
		{
			get
			{
				return referencePorts;
			}
			set
			{
				referencePorts = value;
			}
		}

		private List<IReferencePort> referencePorts;

		public MTEnum.PortNumberEnum ActiveReferencePort
		{
			get
			{
				return this.activeReferencePort;
			}
			// Raises the event on every assignment, including one with the current value.
			set
			{
				this.activeReferencePort = value;
				if (this.IsActiveReferencePortChangeEvent != null)
				{
					this.IsActiveReferencePortChangeEvent(this, new OneParamEventArg<MTEnum.PortNumberEnum>(this.activeReferencePort));
				}
			}
		}


		private MTEnum.PortNumberEnum activeReferencePort;

		public int Count
		{
			get
			{
				return this.referencePorts.Count;
			}
		}

		/// <summary>
		/// A key whose integer value is outside the list throws ArgumentOutOfRangeException from
		/// List.
		/// </summary>
		public IReferencePort this[MTEnum.PortNumberEnum key]
		{
			get
			{
				return (IReferencePort)this.referencePorts[(int)key];
			}
			set
			{
				this.referencePorts[(int)key] = value;
			}
		}

		/// <summary>
		/// Enumerates the list directly, so changing the list during a foreach throws
		/// InvalidOperationException.
		/// </summary>
		public IEnumerator<IReferencePort> GetEnumerator()
		{
			return this.referencePorts.GetEnumerator();
		}
	}
	#endregion
}
