/*
 * Runs the post-processing step for one channel's sweep and holds that channel's averaging
 * settings. PerformProcessing skips held channels. Otherwise it calculates the S-parameters that
 * calibration or other traces require, using the first trace's S-parameter objects, recalculates
 * each trace's response where needed, and copies the StartIndex..StopIndex window into the trace's
 * InOutData. The averaging half keeps a factor, an on/off state, a type and a sweep count, and
 * every change raises events and sets action flags so the sweep is reconfigured. In Reduction
 * mode, sweep events drive the count: a reset subscribes to restart and end-of-sweep events, the
 * restart starts counting, and each final-data event adds one until the count reaches the factor.
 */
using System;
using VallaLio.Impl.ActionClass;
using CenterSpace.NMath.Core;
using ObneTec;
using ObneTec.MTEnum;
using VallaLio.Impl.Sweep;

namespace VallaLio.Impl.PostProcessing
{
    /// <summary>
    /// Serialization goes through ISerializable, so only the three values written in GetObjectData
    /// are restored. Event subscriptions, the sweep count, the validator and the pending-reset flag
    /// come back at their initial values.
    /// </summary>
    [Serializable]
	class SParameterProcessing : PostProcessingControlBase, IAveraging, System.Runtime.Serialization.ISerializable
	{
		# region serialization and cloning operations
		/// <summary>
		/// Assigns the backing fields directly, bypassing the setters, so no events, action flags
		/// or count resets fire. The factor is read with GetInt16, so the stored int must fit the
		/// Int16 range. A missing key or bad value is logged and rethrown, and the object is then
		/// not created.
		/// </summary>
		SParameterProcessing(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			try
			{
				averagingFactor = info.GetInt16("AveragingFactor");
				averagingIsOn = info.GetBoolean("AveragingIsOn");
				averagingType = (AveragingTypeEnum)info.GetValue("AveragingType", typeof(AveragingTypeEnum)); 				
			}
			catch (Exception exc)
			{
				MtELWrapper.WriteErrorToEventLog("Error in Deserialization of SParameterProcessing.", exc);
				throw (exc);
			}
		}

		/// <summary>
		/// Writes the same three keys the deserialization constructor reads, so a renamed key here
		/// needs the matching change there.
		/// </summary>
		void System.Runtime.Serialization.ISerializable.GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			try
			{
				info.AddValue("AveragingFactor",averagingFactor);
				info.AddValue("AveragingIsOn",averagingIsOn);
				info.AddValue("AveragingType",averagingType);
			}
			catch (Exception exc)
			{
				MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SParameterProcessing.", exc);
				throw (exc);
			}
		}
		
		#endregion

		#region Private Variables
        /// <summary>
        /// Set by SetNeedToResetAvgCount and consumed at the start of the next PerformProcessing
        /// pass.
        /// </summary>
        bool needToResetAvgCount = false;
		/// <summary>
		/// Starts at 1 and afterwards changes only through the AveragingFactor setter or
		/// deserialization.
		/// </summary>
		int averagingFactor = 1;
        /// <summary>
        /// These handler fields back the synchronized custom events below.
        /// </summary>
        [NonSerialized]
		EventHandler<ThreeParamEventArgs<int>> factorEvent;
        [NonSerialized]
		EventHandler<ThreeParamEventArgs<bool>> modeEvent;
        [NonSerialized]
		EventHandler<ThreeParamEventArgs<AveragingTypeEnum>> typeEvent;
        [NonSerialized]
        EventHandler<ThreeParamEventArgs<int>> countEvent;
        [NonSerialized]
		EventHandler updateParamsEvent;
		bool averagingIsOn;
		/// <summary>
		/// Provides the clamped factor through Validate and the action flags through
		/// ValidationSpec.ActionNeeded. It must be assigned before AveragingFactor is set on a
		/// non-discrete sweep, and before Type is set while averaging is on.
		/// </summary>
		Validation.Validator<int> averagingFactorValidator;
		AveragingTypeEnum averagingType;
		/// <summary>
		/// Backing field of AveragingSweepCount. In Reduction mode it counts finished sweeps up to
		/// averagingFactor.
		/// </summary>
		int averagingCount;
        #endregion
		
		/// <summary>
		/// The averaging fields keep their initializers (factor 1, off, count 0) until SetToDefault
		/// or InitializeFromClone runs their setters.
		/// </summary>
		public SParameterProcessing(ActionClass.IIActionClass action):base(action)
		{}
		

        /// <summary>
        /// Defers the reset to the next PerformProcessing call, which zeroes the count through
        /// SetAvgCount rather than ResetAvgCount. As a result, no sweep restart is requested and
        /// the subscriptions are left as they are.
        /// </summary>
        internal void SetNeedToResetAvgCount()
        {
            needToResetAvgCount = true;
        }

		public override void PerformProcessing()
		{
			try
			{
                // The pending reset runs before the hold check, so a held channel still has its
                // count cleared.
                if (needToResetAvgCount == true)
                {
                    SetAvgCount(0);
                    needToResetAvgCount = false;
                }

                // While on hold, no response is recalculated and InOutData keeps its previous
                // contents.
                if (SysCtrl.HoldSetup[base.ChanNum].Function == HoldFunctionEnum.Hold)
					return;

                IPostProcessingParam param = base.ChannelComponents.PostProcessingParam;

                // Only these two models reach a processing path. For any other model the call does
                // nothing beyond the reset above.
                if ((SysCtrl.NIVNAModel == MTEnum.NIVNAModel.VNAS) ||
                    (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.VesuviusMini))
                {
                    this.PerformSParameterProcessingVesuvius(param);
                }
			}
			catch(Exception Exc)
			{
                // Exceptions are logged with the channel number and swallowed, so one failed pass
                // does not stop later calls.
                MtELWrapper.WriteErrorToEventLog(base.ChanNum.ToString() + " Error in Execute of SparameterProcessing " + Exc.Message);
			}
		}


		/// <summary>
		/// Works in three stages, all under param.SynchObject. First it decides whether any
		/// S-parameter must be precomputed. Next it calculates those selected by the combined mask
		/// from the first trace and records each in ResponseHelper. Finally it walks every trace to
		/// recalculate its own response and copy data into InOutData.
		/// </summary>
		private void PerformSParameterProcessing(IPostProcessingParam param)
		{
            bool NeedCalcAllSparam = false;
            UInt16 sParamFromMFGC = 0x0000;
            PortNumberEnum currentDrivingPort;
            bool NeedCalcAllSparamInTrace = false;
            UInt16 sParamNeededInTrace = 0x0000;
       
            lock (param.SynchObject)
            {
                // Runs at the start of each pass, before any of the Calculated flags below are
                // set.
                ResponseHelper.ResetAllVariables(false);

                // Any trace with MFGC switched on forces the precompute stage, even without
                // calibration.
                foreach (ITrace trace in TraceCollection)
                {
                    if ((trace.MFGC != null) && (trace.MFGC.IsOn))
                    {
                        NeedCalcAllSparam = true;
                    }
                }

                sParamFromMFGC = 0x0;
                currentDrivingPort = param.CurrentDrivingPort;

                // Only the leading run of displayed traces is scanned, because the loop stops at
                // the first hidden trace. Each MixedModeResponse among them adds its bit field for
                // the port currently driving, so the mask depends on currentDrivingPort.
                foreach (ITrace trace in TraceCollection)
                {
                    if (!trace.IsDisplay)
                        break;
                    else
                    {
                        Response response = (Response)trace.Response;
                        if (response is MixedModeResponse)
                        {
                            sParamFromMFGC = (UInt16)(sParamFromMFGC | response.BitField[(int)currentDrivingPort].Mask);
                        }
                    }
                }

              

                if (sParamFromMFGC != 0)
                {
                    NeedCalcAllSparamInTrace = true;
                }

                // Precomputation happens when calibration is active, an MFGC is on, or a
                // mixed-mode trace contributed bits. Otherwise only the per-trace stage runs.
                if ((ChannelComponents.TrCalibrator.CalStatus) || (NeedCalcAllSparam) || (NeedCalcAllSparamInTrace))
                {
                    // The mask starts from the calibrator's needs, then ORs in what
                    // DetermineSParamNeededInMFGC reports for every trace, then the mixed-mode
                    // bits gathered above.
                    sParamNeededInTrace = ResponseHelper.DetermineSParamNeededInTR(this.ChannelComponents.TrCalibrator);

                    foreach (ITrace trace in TraceCollection)
                    {
                        sParamNeededInTrace = (UInt16)(sParamNeededInTrace | ResponseHelper.DetermineSParamNeededInMFGC(trace.MFGC)); 
                    }
                    
                    if (sParamFromMFGC != 0)
                    {
                        sParamNeededInTrace = (UInt16)(sParamNeededInTrace | sParamFromMFGC); 
                    }

                    // All S-parameter objects are taken from the first trace, so the collection
                    // must hold at least one trace whenever the mask is non-zero.
                    if (sParamNeededInTrace != 0)
                    {
                        Trace t1 = (Trace)TraceCollection[0];
                        ResponseTableBitField responseField = new ResponseTableBitField((UInt16)sParamNeededInTrace);

                        // Each test is independent, so any subset of the sixteen parameters can be
                        // calculated. Every Calculate is followed by the matching ResponseHelper
                        // flag recording what this pass computed.
                        if (responseField.AllOn(0x0011))
                        {
                            ((SParameter)t1.S11).Calculate();
                            ResponseHelper.S11Calculated = true;
                        }

                        if (responseField.AllOn(0x0012))
                        {
                            ((SParameter)t1.S12).Calculate();
                            ResponseHelper.S12Calculated = true;
                        }

                        if (responseField.AllOn(0x0021))
                        {
                            ((SParameter)t1.S21).Calculate();
                            ResponseHelper.S21Calculated = true;
                        }

                        if (responseField.AllOn(0x0022))
                        {
                            ((SParameter)t1.S22).Calculate();
                            ResponseHelper.S22Calculated = true;
                        }

                        if (responseField.AllOn(0x0014))
                        {
                            ((SParameter)t1.S13).Calculate();
                            ResponseHelper.S13Calculated = true;
                        }

                        if (responseField.AllOn(0x0018))
                        {
                            ((SParameter)t1.S14).Calculate();
                            ResponseHelper.S14Calculated = true;
                        }

                        if (responseField.AllOn(0x0024))
                        {
                            ((SParameter)t1.S23).Calculate();
                            ResponseHelper.S23Calculated = true;
                        }

                        if (responseField.AllOn(0x0028))
                        {
                            ((SParameter)t1.S24).Calculate();
                            ResponseHelper.S24Calculated = true;
                        }

                        if (responseField.AllOn(0x0041))
                        {
                            ((SParameter)t1.S31).Calculate();
                           ResponseHelper.S31Calculated = true;
                        }

                        if (responseField.AllOn(0x0042))
                        {
                            ((SParameter)t1.S32).Calculate();
                            ResponseHelper.S32Calculated = true;
                        }

                        if (responseField.AllOn(0x0044))
                        {
                            ((SParameter)t1.S33).Calculate();
                            ResponseHelper.S33Calculated = true;
                        }

                        if (responseField.AllOn(0x0048))
                        {
                            ((SParameter)t1.S34).Calculate();
                            ResponseHelper.S34Calculated = true;
                        }

                        if (responseField.AllOn(0x0081))
                        {
                            ((SParameter)t1.S41).Calculate();
                            ResponseHelper.S41Calculated = true;
                        }

                        if (responseField.AllOn(0x0082))
                        {
                            ((SParameter)t1.S42).Calculate();
                            ResponseHelper.S42Calculated = true;
                        }

                        if (responseField.AllOn(0x0084))
                        {
                            ((SParameter)t1.S43).Calculate();
                            ResponseHelper.S43Calculated = true;
                        }

                        if (responseField.AllOn(0x0088))
                        {
                            ((SParameter)t1.S44).Calculate();
                            ResponseHelper.S44Calculated = true;
                        }
                    }
                }

                // The per-trace stage runs for every trace, displayed or not.
                foreach (ITrace trace in TraceCollection)
                {
                    bool NeedCalc = false;

                    // Whether to recalculate is left entirely to CheckIfNeedCalc.
                    NeedCalc = ResponseHelper.CheckIfNeedCalc(trace);

                    if (NeedCalc)
                    {
                        Response r = (Response)trace.Response;

                        // Locks are nested as param.SynchObject, then the response, then
                        // InOutData, in both processing paths. Keeping that same order when
                        // editing avoids lock-order inversion between them.
                        lock(r)
                        {
                            r.Calculate();
                            if (r is UserDefined) // user defined data is for connect input to ouput to dispaly the input power
                            {
                                lock (trace.InOutData)
                                {
                                    // The loop writes index StopIndex, so Count must exceed it.
                                    if (trace.InOutData.Count > param.StopIndex)
                                    {
                                        // Copies only the sweep window. For example, StartIndex 10
                                        // and StopIndex 20 copy 11 points and need a Count of at
                                        // least 21. A shorter buffer is logged and left untouched.
                                        for (int i = param.StartIndex; i <= param.StopIndex; i++)
                                            trace.InOutData[i] = trace.Response.DataBuffer[i];
                                    }
                                    else
                                    {
                                        MtELWrapper.WriteErrorToEventLog("Error, InoutData count is less than stopIndex-- Sparameter.");
                                    }
                                }

                            }
                        }
                    }

                    // This block runs for every trace, including those not recalculated above, so
                    // copy-back also happens for unchanged responses.
                    lock (trace.Response)
                    {
                        if (trace.Response is SParameter)
                        {
                            ResponseEnum paramName = ((IResponseSetting)trace.Response).ParamName;
                            // For S-parameter traces, NeedAssignSparam decides from the parameter
                            // name whether raw data is passed through.
                            bool needAssignSparam = ResponseHelper.NeedAssignSparam(paramName);

                            if (needAssignSparam)
                            {
                                lock (trace.InOutData)
                                {
                                    if (trace.InOutData.Count > param.StopIndex)

                                    {
                                        // The chained assignment writes each raw point into the
                                        // corrected buffer and the same value into InOutData. Both
                                        // therefore match over the window, and points outside it
                                        // keep their values.
                                        for (int i = param.StartIndex; i <= param.StopIndex; i++)
                                            trace.InOutData[i] = ((SParameter)trace.Response).CorrectedDataInterface.DataBuffer[i] = ((SParameter)trace.Response).RawDataInterface.DataBuffer[i];
                                    }
                                    else
                                    {
                                        MtELWrapper.WriteErrorToEventLog("Error, InoutData count is less than stopIndex.");
                                    }
                                }
                            }
                        }
                        else if (trace.Response is ExternalAnalogIn)
                        {

                            bool needAssignExternalAnalog;
                            // ExternalAnalogIn traces copy their DataBuffer over the same window
                            // when NeedAssignExternalAnalog allows it.
                            needAssignExternalAnalog = ResponseHelper.NeedAssignExternalAnalog(trace.Response);

                            if (needAssignExternalAnalog)
                            {
                                lock (trace.InOutData)
                                {
                                    if (trace.InOutData.Count > param.StopIndex)
                                    {
                                        for (int j = param.StartIndex; j <= param.StopIndex; j++)
                                            trace.InOutData[j] = trace.Response.DataBuffer[j];
                                    }
                                    else
                                    {
                                        MtELWrapper.WriteErrorToEventLog("Error, InoutData count is less than stopIndex.");
                                    }
                                }
                            }
                        }
                    }
                }
            }
		}


        /// <summary>
        /// Reduced pass for VNAS and VesuviusMini. It precomputes only what TrCalibrator requires,
        /// ignores MFGC and mixed-mode masks, and gives ExternalAnalogIn traces no copy-back.
        /// </summary>
        private void PerformSParameterProcessingVesuvius(IPostProcessingParam param)
        {
            lock (param.SynchObject)
            {
                ResponseHelper.ResetAllVariables(false);
                PortNumberEnum currentDrivingPort = param.CurrentDrivingPort;

                foreach (ITrace trace in TraceCollection)
                {
                    if (!trace.IsDisplay)
                        break;
                    else
                    {
                        Response response = (Response)trace.Response;
                    }
                }

                // S11, S12, S21 and S22 are precomputed for calibration (S12 and S22 for Krakatoa's
                // full two-port cals; Vesuvius's masks never hold them); any other bit is ignored here.
                if (ChannelComponents.TrCalibrator.CalStatus)
                {
                    // Nothing is precomputed unless CalStatus is set. A zero mask also skips the
                    // step.
                    UInt16 sParamRequired = ResponseHelper.DetermineSParamNeededInTR(ChannelComponents.TrCalibrator);

                    if (sParamRequired != 0)
                    {
                        // The S-parameter objects again come from the first trace, which must
                        // exist when the mask is non-zero.
                        Trace trace = (Trace)TraceCollection[0];
                        ResponseTableBitField responseField = new ResponseTableBitField((UInt16)sParamRequired);

                        if (responseField.AllOn(0x0011))
                        {
                            ((SParameter)trace.S11).Calculate();
                            ResponseHelper.S11Calculated = true;
                        }

                        if (responseField.AllOn(0x0012))
                        {
                            ((SParameter)trace.S12).Calculate();
                            ResponseHelper.S12Calculated = true;
                        }

                        if (responseField.AllOn(0x0021))
                        {
                            ((SParameter)trace.S21).Calculate();
                            ResponseHelper.S21Calculated = true;
                        }

                        if (responseField.AllOn(0x0022))
                        {
                            ((SParameter)trace.S22).Calculate();
                            ResponseHelper.S22Calculated = true;
                        }
                    }
                }

                // Same per-trace stage as the full pass: CheckIfNeedCalc decides recalculation,
                // and UserDefined data is copied over the window.
                foreach (ITrace trace in TraceCollection)
                {
                    bool needCalc = false;

                    needCalc = ResponseHelper.CheckIfNeedCalc(trace);

                    if (needCalc)
                    {
                        Response response = (Response)trace.Response;

                        lock (response)
                        {
                            response.Calculate();
                            if (response is UserDefined) // user defined data is for connect input to ouput to dispaly the input power
                            {
                                lock (trace.InOutData)
                                {
                                    if (trace.InOutData.Count > param.StopIndex)
                                    {
                                        for (int i = param.StartIndex; i <= param.StopIndex; i++)
                                            trace.InOutData[i] = trace.Response.DataBuffer[i];
                                    }
                                    else
                                    {
                                        MtELWrapper.WriteErrorToEventLog("Error, InoutData count is less than stopIndex-- Sparameter.");
                                    }
                                }

                            }
                        }
                    }

                    // Only SParameter traces are copied back in this path.
                    lock (trace.Response)
                    {
                        if (trace.Response is SParameter)
                        {
                            ResponseEnum paramName = ((IResponseSetting)trace.Response).ParamName;
                            bool needAssignSparam = ResponseHelper.NeedAssignSparam(paramName);

                            if (needAssignSparam)
                            {
                                lock (trace.InOutData)
                                {
                                    if (trace.InOutData.Count > param.StopIndex)

                                    {
                                        // Raw data is written into both the corrected buffer and
                                        // InOutData over StartIndex..StopIndex.
                                        for (int i = param.StartIndex; i <= param.StopIndex; i++)
                                            trace.InOutData[i] = ((SParameter)trace.Response).CorrectedDataInterface.DataBuffer[i] = ((SParameter)trace.Response).RawDataInterface.DataBuffer[i];
                                    }
                                    else
                                    {
                                        MtELWrapper.WriteErrorToEventLog("Error, InoutData count is less than stopIndex.");
                                    }
                                }
                            }
                        }

                    }
                }
            }

        }

   
  
		/// <summary>
		/// Checks only the first NumberOfDisplayTrace entries and stops at the first match.
		/// </summary>
		private bool NeedCalcAllSparam()
		{
			// if any of the trace is displaying "pure" A, B or R response, you need to calc ALL SParam
			bool NeedCalcAllSparam = false;
			for (int i = 0; i < TraceCollection.NumberOfDisplayTrace; i++)
			{
				ResponseEnum RespName = ((IResponseSetting)TraceCollection[i].Response).ParamName;

				if ((RespName == ResponseEnum.AorR_OnPort1) ||
					(RespName == ResponseEnum.AorR_OnPort2) ||
					(RespName == ResponseEnum.AorR_OnPort3) ||
					(RespName == ResponseEnum.AorR_OnPort4))
				{
					NeedCalcAllSparam = true;
					break;
				}
			}
			return NeedCalcAllSparam;
		}


		# region Implementation of IAveraging

		

		/// <summary>
		/// Each accessor is MethodImplOptions.Synchronized, so adds and removes lock this instance
		/// and never interleave with one another.
		/// </summary>
		public event EventHandler<ThreeParamEventArgs<int>> AveragingFactorEvent
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				factorEvent += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				factorEvent -= value;
			}
		}

		public event EventHandler<ThreeParamEventArgs<bool>> AveragingModeEvent
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				modeEvent += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				modeEvent -= value;
			}
		}

		public event EventHandler<ThreeParamEventArgs<AveragingTypeEnum>> AveragingTypeEvent
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				typeEvent += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				typeEvent -= value;
			}
		}

		public event EventHandler<ThreeParamEventArgs<int>> AveragingCountEvent
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				countEvent += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				countEvent -= value;
			}
		}

		/// <summary>
		/// Raised through InformListenerParamChange after each averaging property change.
		/// </summary>
		public event EventHandler UpdateAveragingParamsEvent
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				updateParamsEvent += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				updateParamsEvent -= value;
			}
		}

		/// <summary>
		/// Records whether ProcessingParams_SweepRestartEvent is currently subscribed.
		/// </summary>
		private bool listenToStart = false;
		public bool ListenToStart
		{
			get
			{
				return listenToStart;
			}
			// Subscribes only on a false-to-true change and unsubscribes only on true-to-false, so
			// repeating a value never adds a second handler. Removing with a new delegate works
			// because delegates compare by target and method.
			set
			{
				if (value == false)
				{
					if (listenToStart)
						ProcessingParams.SweepRestartEvent -= new EventHandler(ProcessingParams_SweepRestartEvent);
				}
				else if (listenToStart == false)
				{
					ProcessingParams.SweepRestartEvent += new EventHandler(ProcessingParams_SweepRestartEvent);
				}

				listenToStart = value;
			}
		}

		private bool listenForEnd = false;
		/// <summary>
		/// Same transition rule as ListenToStart, applied to the final-data end-of-sweep event.
		/// </summary>
		public bool ListenForEnd
		{
			get
			{
				return listenForEnd;
			}
			set
			{
				
				if (value == false)
				{
					if (listenForEnd)
						ProcessingParams.FinalDataEndSweepEvent -= new EventHandler(ProcessingParams_FinalDataEndSweepEvent); 
				}
				else if (listenForEnd == false)
				{
					ProcessingParams.FinalDataEndSweepEvent += new EventHandler(ProcessingParams_FinalDataEndSweepEvent);
				}

				listenForEnd = value;
			}
		}
		

		/// <summary>
		/// Counts one Reduction sweep per final-data event, but only after a restart has set
		/// StartCounting, and stops at the factor. With factor 4, the count goes 1, 2, 3, 4 and
		/// then stays at 4.
		/// </summary>
		private void ProcessingParams_FinalDataEndSweepEvent(object sender, EventArgs e)
		{
			if ((Type == AveragingTypeEnum.Reduction) && 
				AveragingIsOn &&
				StartCounting &&
				(AveragingSweepCount < AveragingFactor))
			{
				AveragingSweepCount++;
			}
		}

		/// <summary>
		/// Same counting rule as the final-data handler above.
		/// </summary>
		private void ProcessingParams_ChEndSweepEvent(object sender, EventArgs e)
		{
			if ((Type == AveragingTypeEnum.Reduction) && 
				AveragingIsOn &&
				StartCounting &&
				(AveragingSweepCount < AveragingFactor))
			{
				AveragingSweepCount++;
			}
		}

		/// <summary>
		/// Sends null event args, so handlers must not rely on e.
		/// </summary>
		private void InformListenerParamChange()
		{
			if (updateParamsEvent != null)
				updateParamsEvent(this,null);
		}
		

		/// <summary>
		/// The setter always raises countEvent and the update notification, even when the value is
		/// unchanged or reset to 0.
		/// </summary>
		public int AveragingSweepCount
		{
			get { return averagingCount; }
			set 
			{
				averagingCount = value;
				if (countEvent != null)
					countEvent(this,new ThreeParamEventArgs<int>(averagingCount, ActionClass.ChannelNumber, ActionClass.AppName));
				InformListenerParamChange();
			}
		}

		internal Validation.Validator<int> AveragingFactorValidator
		{
			get { return averagingFactorValidator; }
			set { averagingFactorValidator = value; }
		}

		bool startCounting = false;
		/// <summary>
		/// False means waiting for a restart, so the setter subscribes to both restart and end
		/// events. True means counting has begun, so the restart subscription is dropped while the
		/// end-of-sweep one stays.
		/// </summary>
		private bool StartCounting
		{
			get { return startCounting; }
			set 
			{ 
				startCounting = value;
				if (value == false)
				{
					ListenToStart = true;
					ListenForEnd = true;
				}
				else
				{
					ListenToStart = false;
				}
			}
		}
		/// <summary>
		/// Copies the on/off state, factor and type in that order through their setters, so each
		/// fires its events, sets action flags and may reset the count. A failure is logged and
		/// swallowed, leaving the properties set before it in place.
		/// </summary>
		internal void InitializeFromClone(IAveraging clone)
		{
			try
			{
				AveragingIsOn = clone.AveragingIsOn;
				AveragingFactor = clone.AveragingFactor;
				Type = clone.Type; 				
			}
			catch (Exception exc)
			{
				MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of Averaging.",exc);
			}
		}

		/// <summary>
		/// Takes the same setter path as InitializeFromClone with fixed values: averaging off,
		/// factor 1, Normal type.
		/// </summary>
		internal void SetToDefault()
		{
			try
			{
				AveragingIsOn = false;
				AveragingFactor = 1;
				Type = AveragingTypeEnum.Normal;
			}
			catch (Exception exc)
			{
				MtELWrapper.WriteErrorToEventLog("Exception caught in DefaultSetup of Averaging.",exc);
			}
		}

		public bool AveragingIsOn
		{
			get
			{
				return averagingIsOn;
			}
			set
			{
				// The field is assigned first, so the event, the model flags and ResetAvgCount all
				// see the new state. For VNAS and VesuviusMini, a stop, restart, buffer clear and
				// configuration resend are requested. Turning averaging on in Reduction mode makes
				// ResetAvgCount request a restart and wait for it.
				averagingIsOn = value;

				if (modeEvent != null)
					modeEvent(this, new ThreeParamEventArgs<bool>(averagingIsOn, ActionClass.ChannelNumber, ActionClass.AppName));

				InformListenerParamChange();

                if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.VNAS)
                {
                    this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.SendStopSweep |
                                                      ActionBitField.Flag.SendStartSweep |
                                                      ActionBitField.Flag.ClearDataBuffer |
                                                      ActionBitField.Flag.SendGenChannelConfig |
                                                      ActionBitField.Flag.SendMeasurementConfig);
                }
                else if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.VesuviusMini)
                {
                    this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.SendStopSweep |
                                                     ActionBitField.Flag.SendStartSweep |
                                                     ActionBitField.Flag.SendMeasConfig |
                                                     ActionBitField.Flag.ClearDataBuffer |
                                                     ActionBitField.Flag.SendGenChannelConfig);
                }
                this.ActionClass.SettingChanges();
				ResetAvgCount();
			}
		}

		public int AveragingFactor
		{
			get
			{
				return averagingFactor;
			}
			set
			{
                int newAveragingFactor = 1;

				// When the active sweep is segmented and its first segment is discrete, the value
				// goes to that segment instead. averagingFactor, the events and the count are then
				// left unchanged, and a VNAArgumentException propagates to the caller.
				if ((ChannelComponents.ApplicationConfiguration.ActiveSweepType == SweepTypeEnum.Segmented) &&
					(((ObneTec.Sweep.ISegmentedSweep)ChannelComponents.LinearSegmentedSweep.FreqBased)[0].IsDiscrete == true))
				{
                    try
                    {
                        ((ObneTec.Sweep.ISegmentedSweep)ChannelComponents.LinearSegmentedSweep.FreqBased)[0].AveragingFactor = value;
                    }
                    catch (ObneTec.VNAException.VNAArgumentException ex1)
                    {
                        throw ex1;
                    }
				}
				else
				{
                    try
                    {
                        // Validate writes the accepted value into newAveragingFactor through the
                        // ref argument.
                        averagingFactorValidator.Validate(value, ref newAveragingFactor);
                    }
                    finally
                    {
                        // The finally block runs whether or not Validate throws. If it throws,
                        // newAveragingFactor still holds its starting value 1, which is stored and
                        // announced before the exception leaves the setter.
                        averagingFactor = newAveragingFactor;

                        if (factorEvent != null)
                            factorEvent(this, new ThreeParamEventArgs<int>(newAveragingFactor, ActionClass.ChannelNumber, ActionClass.AppName));

                        InformListenerParamChange();

                        // Validator action flags are raised only while Normal averaging is on.
                        if (AveragingIsOn && (Type == AveragingTypeEnum.Normal))
                        {
                            this.ActionClass.ActionFlag.SetOn(AveragingFactorValidator.ValidationSpec.ActionNeeded);
                            this.ActionClass.SettingChanges();
                        }

                        // Lowering the factor below the count restarts Reduction counting. Going
                        // from 8 to 4 with a count of 6 resets to 0, while with a count of 3
                        // counting simply continues up to 4.
                        if ((Type == AveragingTypeEnum.Reduction) &&
                            (newAveragingFactor < averagingCount))
                        {
                            ResetAvgCount();
                        }

                        // VNAS also gets the DSP measurement configuration action on every factor
                        // change, whatever the averaging state.
                        if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.VNAS)
                        {
                            this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPSendMeasurementConfigAction);
                            this.ActionClass.SettingChanges();
                        }
                    }
				}
			}
		}

		public AveragingTypeEnum Type
		{
			get
			{
				return averagingType;
			}
			set
			{
				// The field is assigned before ResetAvgCount reads it. The count is always reset,
				// which in Reduction mode with averaging on requests a sweep restart.
				averagingType = value;
				
				if (typeEvent != null)
					typeEvent(this, new ThreeParamEventArgs<AveragingTypeEnum>(averagingType, ActionClass.ChannelNumber, ActionClass.AppName));

				InformListenerParamChange();

				if (AveragingIsOn)
				{ 
					this.ActionClass.ActionFlag.SetOn(AveragingFactorValidator.ValidationSpec.ActionNeeded);
					this.ActionClass.SettingChanges();
				}
				ResetAvgCount();
			}
		}

		/// <summary>
		/// Only the first restart after a reset matters, because setting StartCounting to true
		/// removes this handler.
		/// </summary>
		private void ProcessingParams_SweepRestartEvent(object sender, EventArgs e)
		{
			if (StartCounting == false)
			{
				StartCounting = true;
			}
		}

		/// <summary>
		/// Zeroes the count, raising countEvent. With Reduction averaging on, it re-arms counting
		/// by subscribing to restart and end events and requesting a sweep restart. In every other
		/// state, both subscriptions are removed so sweeps stop being counted.
		/// </summary>
		public void ResetAvgCount()
		{
			AveragingSweepCount = 0;

			if (AveragingIsOn && (Type == AveragingTypeEnum.Reduction))
			{
				StartCounting = false;
				this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.RestartSweep); //do not pass ClearDataBuffer
				this.ActionClass.SettingChanges();
			}
			else
			{
				ListenToStart = false;
				ListenForEnd = false;
			}
		}

		/// <summary>
		/// Unlike ResetAvgCount, this only sets the count and notifies. It leaves subscriptions and
		/// restart requests untouched.
		/// </summary>
		public void SetAvgCount(int count)
		{
			AveragingSweepCount = count;
		}

		#endregion

		/// <summary>
		/// Reads through to the application configuration on each access, with nothing cached here.
		/// </summary>
		public double IFBWVal
		{
			get
			{
				return ChannelComponents.ApplicationConfiguration.IFBWVal;
			}
		}
	}
}
