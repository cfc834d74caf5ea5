/*
 * Turns complex trace samples into the float values drawn for each graph type: group delay, phase,
 * log magnitude with phase, linear magnitude, linear magnitude with phase, and impedance. Most
 * conversions come in pairs. The live form reads the trace's InOutDataAfterMFGC between
 * StartProcessIndex and StopProcessIndex into FinalData. The memory form reads MemoryInOutBuf from
 * index 0 into MemoryData, clipped to the destination length. Some live conversions also rebuild
 * GateData from the trace's gate buffer when the parent trace asks for it, then clear that
 * request. Phase is Atan2 in degrees, moved by 360 against lowerBound or upperBound depending on
 * the sign of phaseOffset, unless unwrapping is on. Each Perform method logs any exception to the
 * event log instead of throwing.
 */
using System;
using System.Collections.Generic;
using ObneTec;
using CenterSpace.NMath.Core;

namespace VallaLio.Impl.PostProcessing
{
    internal partial class GraphTypeConversion : PostProcessingControlBase
    {
        #region IGraphTypeConversion Members

        #region GroupDelay
        /// <summary>
        /// Get the appropriate buffer to use for group delay based on mfgc
        /// </summary>
        /// <remarks>Ignore ImageCorrection because GroupDelay COnversion happen after ImageCorrection</remarks>
        /// <param name="currentTrace"></param>
        /// <returns></returns>
        private List<FloatComplex> GetAppropriateGroupDelayBuffToUse(ITrace currentTrace)
        {
            // No choice is made here: group delay always reads whatever the trace exposes as
            // InOutDataAfterMFGC. As the remark says, the image-corrected buffer is never picked.
            return currentTrace.InOutDataAfterMFGC;
        }


        /// <summary>
        /// Perform G/D conversion
        /// </summary>
        /// <remarks>Result is traceGDconvDataBuf contains group delay that calculated in the input buffer. </remarks>
        private void PerformGroupDelayConversion()
        {
            // Any exception, such as an index past the end of a buffer, is logged and swallowed.
            // Points already written stay written, but the range and the data-ready event are
            // skipped.
            try
            {
                // The YData list of FinalData is overwritten in place. It must already hold at
                // least stop + 1 entries, because the loop assigns by index and never adds.
                List<float> dataBuf = FinalData[MTEnum.FinalDataEnum.YData];
                // TraceNum is cast to int and used directly as the position in the trace
                // collection.
                ITrace traceData = ChannelComponents.TraceCollection[(int)TraceNum];
                // Start Modification 4/29/04, to correct the N/A problem
                List<FloatComplex> rawData = GetAppropriateGroupDelayBuffToUse(traceData);
                // End Modification

                int start = StartProcessIndex;
                // Both bounds are inclusive, so a range of 0..200 converts 201 points.
                int stop = StopProcessIndex;

                // Nothing is converted when start is negative or stop is zero. A one-point range
                // of 0..0 is therefore skipped, and FinalData keeps its old range.
                if (start >= 0 && stop > 0)
                {
                    // Hide all N/A warning dialog
                    bool displayErrorOccurWarning = DisplayDataErrorWarning();

                    // Group delay is already computed in the source buffer, so this loop only
                    // copies values and does no math.
                    for (int i = start; i <= stop; i++)
                    {
                        // Only the real part carries the group delay value. The imaginary part is
                        // ignored.
                        dataBuf[i] = rawData[i].Real;

                        // Start Version 2.09 
                        CheckIfNaNOrInfinity(ref dataBuf, i, DataType.Data, displayErrorOccurWarning);
                        // End Version 2.09 
                    }
                    // The new range is stored before FireDataReadyEvent runs, so anything that
                    // handles the event can read the indices just written.
                    FinalData.StartIndex = start;
                    FinalData.StopIndex = stop;

                    ((FinalData)FinalData).FireDataReadyEvent(dataBuf, start, stop);
                }
            }
            catch (Exception ex)
            {
                // The same message text is used by the memory variant below, so the log entry
                // alone does not tell the two apart.
                MtELWrapper.WriteErrorToEventLog("Error in PerformGroupDelayConversion of GraphtypeConversion.cs", ex);
            }
        }

        /// <summary>
        /// Perform G/D conversion
        /// </summary>
        /// <remarks>Result is traceMemoryDataBuf contains group delay that calculated in the input buffer. </remarks>
        private void PerformMemoryGroupDelayConversion()
        {
            // Failures are logged and swallowed the same way as in the live variant. No data-ready
            // event is fired on this memory path.
            try
            {
                // The result goes to the YData list of MemoryData, not FinalData.
                List<float> dataBuf = MemoryData[MTEnum.FinalDataEnum.YData];

                // ChannelComponents.TraceCollection is indexed by TraceNum, as in the other
                // conversions.
                ITrace traceData = ChannelComponents.TraceCollection[(int)TraceNum];

                // Memory conversions always start at index 0, whatever the live processing range
                // is.
                int start = 0;
                // count is the last index to convert, not a number of points. It is clamped to the
                // last index of the destination. For example, 201 source points into a 101-entry
                // list give count = 100. An empty source gives count = -1, so no loop runs and
                // StopIndex becomes -1.
                int count = MemoryInOutBuf.Count - 1;
                if (count > dataBuf.Count - 1)
                {
                    count = dataBuf.Count - 1;
                }

                // These two values are passed by reference into PerformGroupDelay, which may
                // change them. This method does not read them afterwards.
                int startAdjust = 0;
                int stopAdjust = 0;

                // Hide all N/A warning dialog
                bool displayErrorOccurWarning = DisplayDataErrorWarning();

                // For first-order group delay, the value is computed now through the calibration
                // module. For any other order, the memory buffer is taken as already holding group
                // delay in its real parts.
                if (ParentTrace.GroupDelayOrder == MTEnum.GroupDelayOrderTypeEnum.OrderOne)
                {
                    // count + 1 entries of the complex value 1 are built, one per point from 0 to
                    // count. The converted values are read back from this list afterwards, so it
                    // must stay as long as the range.
                    List<FloatComplex> flatDataNormConst = new List<FloatComplex>();
                    FloatComplex value = new FloatComplex(1f);
                    for (int i = 0; i <= count; i++)
                    {
                        flatDataNormConst.Add(value);
                    }

                    // The lowercase memoryInOutBuf is passed here, while count above was taken
                    // from the MemoryInOutBuf property. A change to either must keep both
                    // referring to the data being converted.
                    ChannelComponents.BaseCalModule.PerformGroupDelay((int)TraceNum, ref startAdjust, ref stopAdjust, start, count, memoryInOutBuf, flatDataNormConst);
                    for (int i = start; i <= count; i++)
                    {
                        // Each point takes the real part of what PerformGroupDelay left in the
                        // list of ones.
                        dataBuf[i] = flatDataNormConst[i].Real;

                        // Start Version 2.09
                        CheckIfNaNOrInfinity(ref dataBuf, i, DataType.MemoryData, displayErrorOccurWarning);
                        // End Version 2.09
                        
                    }
                }
                else
                {
                    // The order is not one, so the stored real parts are copied directly, as the
                    // live conversion does.
                    for (int i = start; i <= count; i++)
                    {
                        dataBuf[i] = memoryInOutBuf[i].Real;

                        // Start Version 2.09
                        CheckIfNaNOrInfinity(ref dataBuf, i, DataType.MemoryData, displayErrorOccurWarning);
                        // End Version 2.09
                    }
                }

                // The range is recorded only after the loops finish. If an exception is raised,
                // MemoryData keeps its previous indices.
                MemoryData.StartIndex = start;
                MemoryData.StopIndex = count;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in PerformGroupDelayConversion of GraphtypeConversion.cs", ex);
            }
        }
        #endregion

        /// <summary>
        /// Writes phase in degrees into the Phase list of any IFinalData, over start..stop
        /// inclusive. Unlike the live and memory conversions, it applies no phaseOffset adjustment
        /// and no NaN or infinity check.
        /// </summary>
        private void PerformPhaseGateConversion(int start, int stop, IFinalData inputData,
                                                List<FloatComplex> rawData)
        {
            try
            {
                // The caller chooses the target through inputData, so the same code can fill gate
                // data or trace data.
                List<float> dataBuf = inputData[MTEnum.FinalDataEnum.Phase];
                // When unwrapping is off, each point is handled on its own. When it is on, the
                // whole range is passed at once to ApplyPhaseWrappingIfNeeded.
                if (!ApplyPhaseUnWrapping)
                {
                    for (int i = start; i <= stop; i++)
                    {
                        // 57.29578 is 180 divided by pi, which turns the radians from Atan2 into
                        // degrees. Atan2 uses the signs of both parts to pick the quadrant. A
                        // sample of -1 + 0i therefore gives 180 and 0 - 1i gives -90, so the
                        // result spans -180 to 180.
                        dataBuf[i] = (float)(57.29578f*NMathFunctions.Atan2(rawData[i].Imag, rawData[i].Real));
                    }
                }
                else
                {
                    // The four-argument overload is used here, without the warning flag that the
                    // trace and memory paths pass.
                    ApplyPhaseWrappingIfNeeded(dataBuf, rawData, start, stop);
                }
                // The range is set on the caller's IFinalData object, not on FinalData.
                inputData.StartIndex = start;
                inputData.StopIndex = stop;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in PerformPhaseGateConversion of GraphtypeConversion.cs", ex);
            }
        }

        /// <summary>
        /// Returns the phase in degrees at a marker index that may be fractional. The index is
        /// truncated, so 3.7 reads point 3. The bound is checked against data.ImagValue.Count, not
        /// against the buffer actually read. An index at or past that count returns 0.
        /// </summary>
        private float GetPhaseValue(float index, IFinalData data, bool useMem)
        {
            float tmp = 0;
            if ((int)index < data.ImagValue.Count)
            {
                int tmpIndex = (int)index;
                ITrace traceData = ChannelComponents.TraceCollection[(int)TraceNum];
                List <FloatComplex> traceCollection = traceData.InOutDataAfterMFGC;
                // useMem switches the source from the live MFGC buffer to MemoryRawBuf. Both are
                // looked up fresh on each call.
                if (useMem)
                    traceCollection = traceData.MemoryRawBuf;
                tmp = (float)(57.29578f * NMathFunctions.Atan2(traceCollection[tmpIndex].Imag, traceCollection[tmpIndex].Real));

                // This is the same 360-degree shift that the bulk phase loops use, so a marker
                // reads what is drawn. With a positive phaseOffset and lowerBound -150, a phase of
                // -170 becomes 190. A zero offset leaves the value unchanged.
                if ((phaseOffset > 0) && (tmp < lowerBound))
                {
                    tmp = tmp + 360;
                }
                else if ((phaseOffset < 0) && (tmp > upperBound))
                {
                    tmp = tmp - 360;
                }
            }
            return tmp;
        }

        /// <summary>
        /// Like GetPhaseValue, but for an index between two points. It interpolates the real and
        /// imaginary parts separately, then takes the angle of the resulting complex point. No
        /// angle is interpolated, so no step is needed at the ±180 boundary.
        /// </summary>
        private float GetPhaseInterpolatedValue(float index, IFinalData data, bool useMemory)
        {
            float tmp = 0;
            // The integer part of the index is checked against data.ImagValue.Count. Out-of-range
            // markers return 0, not an interpolated value.
            if ((int)index < data.ImagValue.Count)
            {
                ITrace currentTrace = ChannelComponents.TraceCollection[(int)TraceNum];
                List<FloatComplex> dataBuf = currentTrace.InOutDataAfterMFGC;
                if (useMemory)
                {
                    dataBuf = currentTrace.MemoryRawBuf;
                }
                // The boolean argument selects which component GetInterpolatedMrkrValue returns.
                // The call with true gives realValue and the call with false gives imagValue.
                float realValue = GetInterpolatedMrkrValue(index, dataBuf, true);
                float imagValue = GetInterpolatedMrkrValue(index, dataBuf, false);
                tmp = (float)(57.29578f * NMathFunctions.Atan2(imagValue, realValue));

                // The offset shift runs after the angle is taken, so interpolated markers move by
                // 360 under the same rule as plain ones.
                if ((phaseOffset > 0) && (tmp < lowerBound))
                {
                    tmp = tmp + 360;
                }
                else if ((phaseOffset < 0) && (tmp > upperBound))
                {
                    tmp = tmp - 360;
                }
            }
            return tmp;
        }

        /// <summary>
        /// Memory phase conversion only works out the clamped range and the warning flag.
        /// HandlePhaseCalculations does all the per-point work.
        /// </summary>
        private void PerformMemoryPhaseConversion()
        {
            try
            {
                List<float> dataBuf = MemoryData[MTEnum.FinalDataEnum.Phase];

                List<FloatComplex> dataIn = MemoryInOutBuf;

                int start = 0;
                // The range is clamped as in the other memory conversions. For example, 401 source
                // points into a 201-entry Phase list give count = 200.
                int count = MemoryInOutBuf.Count - 1;
                if (count > dataBuf.Count - 1)
                {
                    count = dataBuf.Count - 1;
                }

                // Hide all N/A warning dialog
                bool displayErrorOccurWarning = DisplayDataErrorWarning();

                // The warning flag is read once, before the call, so every point in the range uses
                // the same setting.
                HandlePhaseCalculations(dataBuf, dataIn, start, count, displayErrorOccurWarning);

                MemoryData.StartIndex = start;
                MemoryData.StopIndex = count;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in PerformMemoryPhaseConversion of GraphtypeConversion.cs", ex);
            }
        }

        /// <summary>
        /// Fills two lists per point: YData with log magnitude in dB and YData1 with phase in
        /// degrees. It may also rebuild the gate data afterwards.
        /// </summary>
        private void PerformLogMagPhaseConversion()
        {
            try
            {
                List<float> dataBuf = FinalData[MTEnum.FinalDataEnum.YData];
                // YData1 is the second trace of a two-value graph. Here it holds the phase.
                List<float> dataBuf1 = FinalData[MTEnum.FinalDataEnum.YData1];

                ITrace traceData = ChannelComponents.TraceCollection[(int)TraceNum];
                List<FloatComplex> dataIn = traceData.InOutDataAfterMFGC;

                int start = StartProcessIndex;
                int stop = StopProcessIndex;

                // Start Modification 4/29/04, to correct the N/A problem
                lock (traceData.InOutDataAfterMFGC)
                {
                    // End Modification
                    // Hide all N/A warning dialog
                    bool displayErrorOccurWarning = DisplayDataErrorWarning();

                    if (!ApplyPhaseUnWrapping)
                    {
                        for (int i = start; i <= stop; i++)
                        {
                            // 10·log10(re² + im²) equals 20·log10|z| and avoids a square root. For
                            // example, 0.1 + 0i gives 10·log10(0.01) = -20 dB. A zero sample gives
                            // log10(0), which CheckIfNaNOrInfinity then handles.
                            dataBuf[i] = (float)(10 * NMathFunctions.Log10(dataIn[i].Real * dataIn[i].Real +
                                                              dataIn[i].Imag * dataIn[i].Imag));
                            // In V 2.1 migration from 1.7x the atan() is replaced with atan2
                            // atan doesn't account for quadrants 3 and 4
                            dataBuf1[i] =
                                (float)(57.29578f * NMathFunctions.Atan2(dataIn[i].Imag, dataIn[i].Real));

                            // Points with a positive phaseOffset below lowerBound gain 360. Points
                            // with a negative offset above upperBound lose 360. This keeps the
                            // drawn phase inside the offset window.
                            if ((phaseOffset > 0) && (dataBuf1[i] < lowerBound))
                            {
                                dataBuf1[i] = dataBuf1[i] + 360;
                            }
                            else if ((phaseOffset < 0) && (dataBuf1[i] > upperBound))
                            {
                                dataBuf1[i] = dataBuf1[i] - 360;
                            }
                            // Both lists are checked at the same index, so a bad magnitude and a
                            // bad phase are each handled on their own.
                            CheckIfNaNOrInfinity(ref dataBuf, i, DataType.Data, displayErrorOccurWarning);
                            CheckIfNaNOrInfinity(ref dataBuf1, i, DataType.Data, displayErrorOccurWarning);
                        }
                    }
                    else
                    {
                        // With unwrapping on, only the magnitude is filled point by point. Phase
                        // for the whole range is then written by one call after the loop.
                        for (int i = start; i <= stop; i++)
                        {
                            dataBuf[i] = (float)(10*NMathFunctions.Log10(dataIn[i].Real*dataIn[i].Real +
                                                                         dataIn[i].Imag*dataIn[i].Imag));

                            CheckIfNaNOrInfinity(ref dataBuf, i, DataType.Data, displayErrorOccurWarning);
                        }
                        // The warning flag is passed on here, so the wrapped phase follows the
                        // same N/A warning setting as the magnitude loop.
                        ApplyPhaseWrappingIfNeeded(dataBuf1, dataIn, start, stop, displayErrorOccurWarning);
                    }
                }
                // The gate is rebuilt only when the trace shows a gate, asks for a time-domain
                // gate calculation, and has gate samples. The gate method has its own try/catch,
                // so a failure there is logged and the request is still cleared.
                if (ParentTrace.HasGateShown && ParentTrace.CalculateTDGate && traceData.GateRawBuf.Count > 0)
                {
                    // The gate is always converted over 0..DisplayNumPoints - 1, whatever the
                    // processing range. GateRawBuf must hold at least that many samples.
                    PerformLogMagPhaseGateConversion(0, processingParams.DisplayNumPoints - 1, GateData,
                                                     traceData.GateRawBuf);
                    // Clearing the request means later calls skip the gate until something sets
                    // CalculateTDGate again.
                    SetCalculateTDGate(false);
                }
                // The range is recorded here, but this conversion does not call FireDataReadyEvent
                // as the linear-magnitude and group-delay conversions do.
                FinalData.StartIndex = start;
                FinalData.StopIndex = stop;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in PerformLogMagPhaseConversion of GraphtypeConversion.cs", ex);
            }
        }

        /// <summary>
        /// This is the log magnitude and phase math without NaN checks or the phaseOffset shift.
        /// Its output is the IFinalData passed in, normally GateData.
        /// </summary>
        private void PerformLogMagPhaseGateConversion(int start, int stop, IFinalData inputData , List<FloatComplex> rawData)
        {
            try
            {
                List<float> dataBuf = inputData[MTEnum.FinalDataEnum.YData];
                List<float> dataBuf1 = inputData[MTEnum.FinalDataEnum.YData1];
                if (!ApplyPhaseUnWrapping)
                {
                    for (int i = start; i <= stop; i++)
                    {
                        // Same dB formula as the trace path. A zero sample gives negative infinity
                        // here, and nothing replaces it.
                        dataBuf[i] = (float)(10*NMathFunctions.Log10(rawData[i].Real*rawData[i].Real +
                                                                     rawData[i].Imag*rawData[i].Imag));
                        // In V 2.1 migration from 1.7x the atan() is replaced with atan2
                        // atan doesn't account for quadrants 3 and 4
                        dataBuf1[i] = (float)(57.29578f*NMathFunctions.Atan2(rawData[i].Imag, rawData[i].Real));
                    }
                }
                else
                {
                    for (int i = start; i <= stop; i++)
                    {
                        dataBuf[i] = (float)(10 * NMathFunctions.Log10(rawData[i].Real * rawData[i].Real +
                                                                     rawData[i].Imag * rawData[i].Imag));
                    }
                    // The unwrapping branch uses the overload without the warning flag.
                    ApplyPhaseWrappingIfNeeded(dataBuf1, rawData, start, stop);
                }
                // The range comes from the caller, so after a gate rebuild it covers the full
                // displayed point count.
                inputData.StartIndex = start;
                inputData.StopIndex = stop;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in PerformLogMagPhaseGateConversion of GraphtypeConversion.cs", ex);
            }
        }

        /// <summary>
        /// Memory form of log magnitude and phase. It reads MemoryInOutBuf from 0 to the clamped
        /// count and writes both lists of MemoryData.
        /// </summary>
        private void PerformMemoryLogMagPhaseConversion()
        {
            try
            {
                List<float> dataBuf = MemoryData[MTEnum.FinalDataEnum.YData];
                List<float> dataBuf1 = MemoryData[MTEnum.FinalDataEnum.YData1];
                List<FloatComplex> dataIn = MemoryInOutBuf;

                int start = 0;
                // The clamp is sized from YData only. YData1 is assumed to be at least as long.
                int count = MemoryInOutBuf.Count - 1;
                if (count > dataBuf.Count - 1)
                {
                    count = dataBuf.Count - 1;
                }

                // Hide all N/A warning dialog
                bool displayErrorOccurWarning = DisplayDataErrorWarning();
                // The choice between the two branches matches the trace path, so memory and live
                // traces use the same phase rules.
                if (!ApplyPhaseUnWrapping)
                {
                    for (int i = start; i <= count; i++)
                    {
                        dataBuf[i] = (float)(10 * NMathFunctions.Log10(dataIn[i].Real * dataIn[i].Real +
                                                                       dataIn[i].Imag * dataIn[i].Imag));

                        dataBuf1[i] = (float)(57.29578f * NMathFunctions.Atan2(dataIn[i].Imag, dataIn[i].Real));


                        // The same 360-degree window shift as the live trace, so memory and data
                        // overlay in the same phase range.
                        if ((phaseOffset > 0) && (dataBuf1[i] < lowerBound))
                        {
                            dataBuf1[i] = dataBuf1[i] + 360;
                        }
                        else if ((phaseOffset < 0) && (dataBuf1[i] > upperBound))
                        {
                            dataBuf1[i] = dataBuf1[i] - 360;
                        }

                        // Errors are reported against DataType.MemoryData, which keeps memory
                        // warnings separate from live-data warnings.
                        CheckIfNaNOrInfinity(ref dataBuf, i, DataType.MemoryData, displayErrorOccurWarning);
                        CheckIfNaNOrInfinity(ref dataBuf1, i, DataType.MemoryData, displayErrorOccurWarning);

                    }
                }
                else
                {
                    // Unwrapping path: magnitude point by point, then phase in one call with the
                    // warning flag.
                    for (int i = start; i <= count; i++)
                    {
                        dataBuf[i] = (float)(10 * NMathFunctions.Log10(dataIn[i].Real * dataIn[i].Real +
                                                                     dataIn[i].Imag * dataIn[i].Imag));

                        CheckIfNaNOrInfinity(ref dataBuf, i, DataType.MemoryData, displayErrorOccurWarning);
                    }
                    ApplyPhaseWrappingIfNeeded(dataBuf1, dataIn, start, count, displayErrorOccurWarning);
                }

                // StopIndex is the clamped last index, not the number of points converted.
                MemoryData.StartIndex = start;
                MemoryData.StopIndex = count;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in PerformMemoryLogMagPhaseConversion of GraphtypeConversion.cs", ex);
            }
        }

        /// <summary>
        /// Fills YData with linear magnitude over the processing range, may rebuild gate data, and
        /// then fires the data-ready event.
        /// </summary>
        private void PerformLinMagConversion()
        {
            try
            {
                List<float> dataBuf = FinalData[MTEnum.FinalDataEnum.YData];

                ITrace traceData = ChannelComponents.TraceCollection[(int) TraceNum];
                List<FloatComplex> dataIn = traceData.InOutDataAfterMFGC;

                int start = StartProcessIndex;
                int stop = StopProcessIndex;

                //  Start Modification 4/29/04, to correct the N/A problem
                lock (traceData.InOutDataAfterMFGC)
                {
                    // End Modification
                    // Hide all N/A warning dialog
                    bool displayErrorOccurWarning = DisplayDataErrorWarning();

                    // IsExternalAnalogIn is evaluated again on every point, reading the parent
                    // trace's response setting each time.
                    for (int i = start; i <= stop; i++)
                    {
                        // An analog-input response is a real voltage, so the signed real part is
                        // kept. Other responses take the complex modulus, for example 3 + 4i gives
                        // 5.
                        if (IsExternalAnalogIn())
                        {
                            dataBuf[i] = dataIn[i].Real;
                        }
                        else
                        {
                            // In V 2.1 migration from 1.7x the Absolute Value does not account for 
                            // complex measurements,  true numbers only, this code should
                            // account for all 4 quadrants. Root Z*conj(Z)  
                            dataBuf[i] = (float) NMathFunctions.Sqrt(dataIn[i].Real*dataIn[i].Real +
                                                                     dataIn[i].Imag*dataIn[i].Imag);
                        }
                        // Only the single YData list exists for this graph type, so it is the only
                        // one checked.
                        CheckIfNaNOrInfinity(ref dataBuf, i, DataType.Data, displayErrorOccurWarning);
                    }
                }
                // Same gate-rebuild rule as the log magnitude path, using the linear-magnitude
                // gate conversion.
                if (ParentTrace.HasGateShown && ParentTrace.CalculateTDGate && traceData.GateRawBuf.Count > 0)
                {
                    PerformLinMagGateConversion(0, processingParams.DisplayNumPoints - 1, GateData,
                                                     traceData.GateRawBuf);
                    SetCalculateTDGate(false);
                }
                // The range is stored before the data-ready event fires with the same start and
                // stop.
                FinalData.StartIndex = start;
                FinalData.StopIndex = stop;

                ((FinalData) FinalData).FireDataReadyEvent(dataBuf, start, stop);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in PerformLinMagConversion of GraphtypeConversion.cs", ex);
            }
        }

        /// <summary>
        /// Gate form of linear magnitude. It applies the same analog-input rule, with no NaN or
        /// infinity check and no warning flag.
        /// </summary>
        private void PerformLinMagGateConversion(int start, int stop, IFinalData inputData , List<FloatComplex> rawData)
        {
            try
            {
                List<float> dataBuf = inputData[MTEnum.FinalDataEnum.YData];

                for (int i = start; i <= stop; i++)
                {
                    // The analog-input test is repeated per point, as in the trace loop.
                    if (IsExternalAnalogIn())
                    {
                        dataBuf[i] = rawData[i].Real;
                    }
                    else
                    {
                        // In V 2.1 migration from 1.7x the Absolute Value does not account for 
                        // complex measurements,  true numbers only, this code should
                        // account for all 4 quadrants. Root Z*conj(Z)  
                        dataBuf[i] = (float) NMathFunctions.Sqrt(rawData[i].Real*rawData[i].Real +
                                                                 rawData[i].Imag*rawData[i].Imag);
                    }
                }
                // The caller's range is stored on inputData. For gate rebuilds this is
                // 0..DisplayNumPoints - 1.
                inputData.StartIndex = start;
                inputData.StopIndex = stop;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in PerformLinMagGateConversion of GraphtypeConversion.cs", ex);
            }
        }

        /// <summary>
        /// Decides whether a magnitude is the raw real value or the complex modulus. It is true
        /// only when the response parameter is AnalogIn1 or AnalogIn2.
        /// </summary>
        private bool IsExternalAnalogIn ()
        {
            bool result = false;
            // Start Version 2.1
            if ((((IResponseSetting)ParentTrace.Response).ParamName == MTEnum.ResponseEnum.AnalogIn1)
                || ( ((IResponseSetting)ParentTrace.Response).ParamName == MTEnum.ResponseEnum.AnalogIn2 ))
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Marker form of linear magnitude at a truncated index. It uses the same analog-input rule
        /// and returns 0 when the index reaches data.ImagValue.Count.
        /// </summary>
        private float GetLinMagValue(float index, IFinalData data, bool useMemory)
        {
            float tmp = 0;
            if ((int) index < data.ImagValue.Count)
            {
                int tmpIndex = (int) index;
                ITrace traceData = ChannelComponents.TraceCollection[(int) TraceNum];
                List<FloatComplex> traceCollection = traceData.InOutDataAfterMFGC;
                // With useMemory true, the value comes from MemoryRawBuf instead of the live MFGC
                // buffer.
                if (useMemory)
                    traceCollection = traceData.MemoryRawBuf;
                if (IsExternalAnalogIn())
                {
                    tmp = traceCollection[tmpIndex].Real;
                }
                else
                {
                    tmp = (float) NMathFunctions.Sqrt(traceCollection[tmpIndex].Real*traceCollection[tmpIndex].Real +
                                             traceCollection[tmpIndex].Imag*traceCollection[tmpIndex].Imag);
                }
            }
            return tmp;
        }

        /// <summary>
        /// Interpolated marker magnitude. The real and imaginary parts are interpolated separately
        /// and then combined, so the result is the modulus of the interpolated point, not an
        /// average of two moduli.
        /// </summary>
        private float GetLinMagInterpolatedValue(float index, IFinalData data, bool useMemory)
        {
            float tmp = 0;
            if ((int)index < data.ImagValue.Count)
            {
                ITrace currentTrace = ChannelComponents.TraceCollection[(int)TraceNum];
                List<FloatComplex> dataBuf = currentTrace.InOutDataAfterMFGC;
                if (useMemory)
                {
                    dataBuf = currentTrace.MemoryRawBuf;
                }
                float realValue = GetInterpolatedMrkrValue(index, dataBuf, true);
                float imagValue = GetInterpolatedMrkrValue(index, dataBuf, false);
                // For analog inputs, the interpolated real part is returned with its sign. The
                // imaginary interpolation is computed but not used in that case.
                if (IsExternalAnalogIn())
                {
                    tmp = realValue;
                }
                else
                {
                    tmp = (float)NMathFunctions.Sqrt(realValue * realValue + imagValue * imagValue);    
                }
            }
            return tmp;
        }

        /// <summary>
        /// Memory form of linear magnitude. It starts at 0, clamps to the shorter of source and
        /// destination, and writes MemoryData YData.
        /// </summary>
        private void PerformMemoryLinMagConversion()
        {
            try
            {
                List<float> dataBuf = MemoryData[MTEnum.FinalDataEnum.YData];
                List<FloatComplex> dataIn = MemoryInOutBuf;

                int start = 0;
                int count = MemoryInOutBuf.Count - 1;
                if (count > dataBuf.Count - 1)
                {
                    count = dataBuf.Count - 1;
                }

                // Hide all N/A warning dialog
                bool displayErrorOccurWarning = DisplayDataErrorWarning();

                // Each point applies the analog-input test and then the NaN check, with
                // memory-data reporting.
                for (int i = start; i <= count; i++)
                {
                    if (IsExternalAnalogIn())
                    {
                        dataBuf[i] = dataIn[i].Real;
                    }
                    else
                    {
                        // In V 2.1 migration from 1.7x the Absolute Value does not account for 
                        // complex measurements,  true numbers only, this code should
                        // account for all 4 quadrants. Root Z*conj(Z)  
                        dataBuf[i] = (float)NMathFunctions.Sqrt(dataIn[i].Real * dataIn[i].Real +
                                                                 dataIn[i].Imag * dataIn[i].Imag);    
                    }
                    
                    // Start Version 2.09
                    CheckIfNaNOrInfinity(ref dataBuf, i, DataType.MemoryData, displayErrorOccurWarning);
                    // End Version 2.09
                }

                // Empty memory data leaves StopIndex at -1, which marks an empty range.
                MemoryData.StartIndex = start;
                MemoryData.StopIndex = count;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in PerformMemoryLinMagConversion of GraphtypeConversion.cs", ex);
            }
        }

        /// <summary>
        /// Combines linear magnitude in YData with phase in degrees in YData1, using the processing
        /// range of the live trace.
        /// </summary>
        private void PerformLinMagAndPhaseConversion()
        {
            try
            {
                List<float> dataBuf = FinalData[MTEnum.FinalDataEnum.YData];
                List<float> dataBuf1 = FinalData[MTEnum.FinalDataEnum.YData1];

                ITrace traceData = ChannelComponents.TraceCollection[(int) TraceNum];
                List<FloatComplex> dataIn = traceData.InOutDataAfterMFGC;

                int start = StartProcessIndex;
                int stop = StopProcessIndex;

                // Hide all N/A warning dialog
                bool displayErrorOccurWarning = DisplayDataErrorWarning();
                // The phase rules match the log magnitude conversion. Only the magnitude formula
                // differs.
                if (!ApplyPhaseUnWrapping)
                {
                    for (int i = start; i <= stop; i++)
                    {
                        if (IsExternalAnalogIn())
                        {
                            dataBuf[i] = dataIn[i].Real;
                        }
                        else
                        {
                            // In V 2.1 migration from 1.7x the Absolute Value does not account for 
                            // complex measurements,  true numbers only, this code should
                            // account for all 4 quadrants. Root Z*conj(Z)  
                            dataBuf[i] = (float)NMathFunctions.Sqrt(dataIn[i].Real * dataIn[i].Real +
                                                                     dataIn[i].Imag * dataIn[i].Imag);
                        }
                        // In V 2.1 migration from 1.7x the atan() is replaced with atan2
                        // atan doesn't account for quadrants 3 and 4
                        dataBuf1[i] = (float)(57.29578f * NMathFunctions.Atan2(dataIn[i].Imag, dataIn[i].Real));

                        // The window shift applies only on the non-unwrapping path. The unwrapping
                        // path leaves phase placement to ApplyPhaseWrappingIfNeeded.
                        if ((phaseOffset > 0) && (dataBuf1[i] < lowerBound))
                        {
                            dataBuf1[i] = dataBuf1[i] + 360;
                        }
                        else if ((phaseOffset < 0) && (dataBuf1[i] > upperBound))
                        {
                            dataBuf1[i] = dataBuf1[i] - 360;
                        }
                        // Start Version 2.09
                        CheckIfNaNOrInfinity(ref dataBuf, i, DataType.Data, displayErrorOccurWarning);
                        CheckIfNaNOrInfinity(ref dataBuf1, i, DataType.Data, displayErrorOccurWarning);
                        // End Version 2.09

                    }
                }
                else
                {
                    // Magnitude is filled point by point. Phase for the whole range is done in one
                    // call after the loop.
                    for (int i = start; i <= stop; i++)
                    {
                        if (IsExternalAnalogIn())
                        {
                            dataBuf[i] = dataIn[i].Real;
                        }
                        else
                        {
                            // In V 2.1 migration from 1.7x the Absolute Value does not account for 
                            // complex measurements,  true numbers only, this code should
                            // account for all 4 quadrants. Root Z*conj(Z)  
                            dataBuf[i] = (float)NMathFunctions.Sqrt(dataIn[i].Real * dataIn[i].Real +
                                                                     dataIn[i].Imag * dataIn[i].Imag);
                        }
                        CheckIfNaNOrInfinity(ref dataBuf, i, DataType.Data, displayErrorOccurWarning);
                    }
                    ApplyPhaseWrappingIfNeeded(dataBuf1, dataIn, start, stop, displayErrorOccurWarning);
                }

                // Same gate rule as the other live conversions, calling the linear magnitude and
                // phase gate method.
                if (ParentTrace.HasGateShown && ParentTrace.CalculateTDGate && traceData.GateRawBuf.Count > 0)
                {
                    PerformLinMagAndPhaseGateConversion(0, processingParams.DisplayNumPoints - 1, GateData,
                                                     traceData.GateRawBuf);
                    SetCalculateTDGate(false);
                }
                // As with log magnitude and phase, the range is set but no data-ready event is
                // fired.
                FinalData.StartIndex = start;
                FinalData.StopIndex = stop;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in PerformLinMagAndPhaseConversion of GraphtypeConversion.cs", ex);
            }
        }

        /// <summary>
        /// Gate form of linear magnitude and phase, with no NaN checks and no phaseOffset shift.
        /// Its unwrapping uses the overload without the warning flag.
        /// </summary>
        private void PerformLinMagAndPhaseGateConversion(int start, int stop, IFinalData inputData, List<FloatComplex> rawData)
        {
            try
            {
                List<float> dataBuf = inputData[MTEnum.FinalDataEnum.YData];
                List<float> dataBuf1 = inputData[MTEnum.FinalDataEnum.YData1];
                // The analog-input rule runs in both branches, so magnitude is identical whichever
                // phase mode is used.
                if (!ApplyPhaseUnWrapping)
                {
                    for (int i = start; i <= stop; i++)
                    {
                        if (IsExternalAnalogIn())
                        {
                            dataBuf[i] = rawData[i].Real;
                        }
                        else
                        {
                            // In V 2.1 migration from 1.7x the Absolute Value does not account for 
                            // complex measurements,  true numbers only, this code should
                            // account for all 4 quadrants. Root Z*conj(Z)  
                            dataBuf[i] = (float) NMathFunctions.Sqrt(rawData[i].Real*rawData[i].Real +
                                                                     rawData[i].Imag*rawData[i].Imag);
                        }
                        // In V 2.1 migration from 1.7x the atan() is replaced with atan2
                        // atan doesn't account for quadrants 3 and 4
                        dataBuf1[i] = (float)(57.29578f * NMathFunctions.Atan2(rawData[i].Imag, rawData[i].Real));
                    }
                }
                else
                {
                    for (int i = start; i <= stop; i++)
                    {
                        if (IsExternalAnalogIn())
                        {
                            dataBuf[i] = rawData[i].Real;
                        }
                        else
                        {
                            // In V 2.1 migration from 1.7x the Absolute Value does not account for 
                            // complex measurements,  true numbers only, this code should
                            // account for all 4 quadrants. Root Z*conj(Z)  
                            dataBuf[i] = (float)NMathFunctions.Sqrt(rawData[i].Real * rawData[i].Real +
                                                                     rawData[i].Imag * rawData[i].Imag);
                        }
                    }
                    // Phase is written after all magnitudes, over the caller's range.
                    ApplyPhaseWrappingIfNeeded(dataBuf1, rawData, start, stop);
                }
                // The range on inputData matches the one the caller passed.
                inputData.StartIndex = start;
                inputData.StopIndex = stop;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in PerformLinMagAndPhaseGateConversion of GraphtypeConversion.cs", ex);
            }
        }

        /// <summary>
        /// Memory form of linear magnitude and phase, from index 0 to the clamped count.
        /// </summary>
        private void PerformMemoryLinMagAndPhaseConversion()
        {
            try
            {
                List<float> dataBuf = MemoryData[MTEnum.FinalDataEnum.YData];
                List<float> dataBuf1 = MemoryData[MTEnum.FinalDataEnum.YData1];

                List<FloatComplex> dataIn = MemoryInOutBuf;

                int start = 0;
                // The count is clamped against YData. YData1 must be at least as long or indexing
                // will throw.
                int count = MemoryInOutBuf.Count - 1;
                if (count > dataBuf.Count - 1)
                {
                    count = dataBuf.Count - 1;
                }

                // Hide all N/A warning dialog
                bool displayErrorOccurWarning = DisplayDataErrorWarning();

                // Same branch rule as the live trace, so memory overlays use the same phase
                // treatment.
                if (!ApplyPhaseUnWrapping)
                {
                    for (int i = start; i <= count; i++)
                    {
                        if (IsExternalAnalogIn())
                        {
                            dataBuf[i] = dataIn[i].Real;
                        }
                        else
                        {
                            // In V 2.1 migration from 1.7x the Absolute Value does not account for 
                            // complex measurements,  true numbers only, this code should
                            // account for all 4 quadrants. Root Z*conj(Z)  
                            dataBuf[i] = (float)NMathFunctions.Sqrt(dataIn[i].Real * dataIn[i].Real +
                                                                     dataIn[i].Imag * dataIn[i].Imag);
                        }
                        // In V 2.1 migration from 1.7x the atan() is replaced with atan2
                        // atan doesn't account for quadrants 3 and 4
                        dataBuf1[i] = (float)(57.29578f * NMathFunctions.Atan2(dataIn[i].Imag, dataIn[i].Real));

                        // Same window shift by 360 as the live conversion.
                        if ((phaseOffset > 0) && (dataBuf1[i] < lowerBound))
                        {
                            dataBuf1[i] = dataBuf1[i] + 360;
                        }
                        else if ((phaseOffset < 0) && (dataBuf1[i] > upperBound))
                        {
                            dataBuf1[i] = dataBuf1[i] - 360;
                        }
                        // Start Version 2.09
                        CheckIfNaNOrInfinity(ref dataBuf, i, DataType.MemoryData, displayErrorOccurWarning);
                        CheckIfNaNOrInfinity(ref dataBuf1, i, DataType.MemoryData, displayErrorOccurWarning);
                        // End Version 2.09
                    }
                }
                else
                {
                    // Unwrapping path for memory: magnitude per point, then phase in one call with
                    // the warning flag.
                    for (int i = start; i <= count; i++)
                    {
                        if (IsExternalAnalogIn())
                        {
                            dataBuf[i] = dataIn[i].Real;
                        }
                        else
                        {
                            // In V 2.1 migration from 1.7x the Absolute Value does not account for 
                            // complex measurements,  true numbers only, this code should
                            // account for all 4 quadrants. Root Z*conj(Z)  
                            dataBuf[i] = (float)NMathFunctions.Sqrt(dataIn[i].Real * dataIn[i].Real +
                                                                     dataIn[i].Imag * dataIn[i].Imag);
                        }
                        CheckIfNaNOrInfinity(ref dataBuf, i, DataType.MemoryData, displayErrorOccurWarning);
                    }
                    ApplyPhaseWrappingIfNeeded(dataBuf1, dataIn, start, count, displayErrorOccurWarning);
                }

                // MemoryData gets 0..count whichever branch ran.
                MemoryData.StartIndex = start;
                MemoryData.StopIndex = count;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in PerformMemoryLinMagAndPhaseConversion of GraphtypeConversion.cs", ex);
            }
        }

        /// <summary>
        /// Returns the parent trace's complex reference impedance, which scales every impedance
        /// conversion.
        /// </summary>
        private FloatComplex GetAppropriateTraceImpedance()
        {
            ITrace traceData = ChannelComponents.TraceCollection[(int) TraceNum];
            FloatComplex tmpTraceImpedance = ParentTrace.TraceImpedanceComplex;
            return tmpTraceImpedance;
        }

        /// <summary>
        /// Turns each reflection sample into a complex impedance. The imaginary part goes to
        /// YData1. YData gets the modulus for the Admittance graph type and the real part
        /// otherwise.
        /// </summary>
        private void PerformImpedanceConversion()
        {
            try
            {
                // The impedance is read once before the loop, so every point in this pass uses the
                // same value.
                FloatComplex traceImpedance = GetAppropriateTraceImpedance();
                FloatComplex complexZ = new FloatComplex(1, 0);
                List<float> dataBuf = FinalData[MTEnum.FinalDataEnum.YData];
                List<float> dataBuf1 = FinalData[MTEnum.FinalDataEnum.YData1];

                ITrace traceData = ChannelComponents.TraceCollection[(int) TraceNum];
                List<FloatComplex> dataIn = traceData.InOutDataAfterMFGC;

                int start = StartProcessIndex;
                int stop = StopProcessIndex;

                // Only YData is run through CheckIfNaNOrInfinity in this loop. YData1 is written
                // as computed.
                bool displayErrorOccurWarning = DisplayDataErrorWarning();

                for (int i = start; i <= stop; i++)
                {
                    // The impedance is OneComplex plus the sample, divided by OneComplex minus the
                    // sample, scaled by the trace impedance. A sample equal to OneComplex makes
                    // the divisor zero, so the result is infinite or NaN and is then caught by the
                    // check below.
                    complexZ = ((IntMTConstants.OneComplex + dataIn[i])/(IntMTConstants.OneComplex - dataIn[i]))*traceImpedance;
                    dataBuf1[i] = complexZ.Imag;
                    // The graph type is read on every point, and Admittance selects the modulus of
                    // complexZ for YData.
                    if (GraphType == MTEnum.GraphTypeEnum.Admittance)
                    {
                        dataBuf[i] = (float) NMathFunctions.Sqrt(complexZ.Real*complexZ.Real + complexZ.Imag*complexZ.Imag);
                    }
                    else
                    {
                        dataBuf[i] = complexZ.Real;
                    }
                    CheckIfNaNOrInfinity(ref dataBuf, i, DataType.Data, displayErrorOccurWarning);
                }
                // Same gate-rebuild rule as the magnitude conversions, calling the impedance gate
                // method.
                if (ParentTrace.HasGateShown && ParentTrace.CalculateTDGate && traceData.GateRawBuf.Count > 0)
                {
                    PerformImpedanceGateConversion(0, processingParams.DisplayNumPoints - 1, GateData,
                                                     traceData.GateRawBuf);
                    SetCalculateTDGate(false);
                }
                // The range is set without firing the data-ready event.
                FinalData.StartIndex = start;
                FinalData.StopIndex = stop;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in PerformImpedanceConversion of GraphtypeConversion.cs", ex);
            }
        }

        /// <summary>
        /// Gate form of the impedance conversion, with the same formula and graph-type choice,
        /// writing to the caller's IFinalData without NaN checks.
        /// </summary>
        private void PerformImpedanceGateConversion(int start, int stop, IFinalData inputData, List<FloatComplex> rawData)
        {
            try
            {
                FloatComplex traceImpedance = GetAppropriateTraceImpedance();
                FloatComplex complexZ = new FloatComplex(1, 0);
                List<float> dataBuf = inputData[MTEnum.FinalDataEnum.YData];
                List<float> dataBuf1 = inputData[MTEnum.FinalDataEnum.YData1];

                for (int i = start; i <= stop; i++)
                {
                    // The same formula as the trace path, applied to the gate samples with the
                    // trace impedance read once at the start.
                    complexZ = ((IntMTConstants.OneComplex + rawData[i]) / (IntMTConstants.OneComplex - rawData[i])) * traceImpedance;
                    dataBuf1[i] = complexZ.Imag;
                    if (GraphType == MTEnum.GraphTypeEnum.Admittance)
                    {
                        dataBuf[i] = (float)NMathFunctions.Sqrt(complexZ.Real * complexZ.Real + complexZ.Imag * complexZ.Imag);
                    }
                    else
                    {
                        dataBuf[i] = complexZ.Real;
                    }
                }
                // The range on inputData is the one the caller passed, normally the full displayed
                // point count.
                inputData.StartIndex = start;
                inputData.StopIndex = stop;
            }
            catch (Exception ex)
            {
                // Errors here are logged under the gate method's own name, separately from the
                // trace conversion that called it.
                MtELWrapper.WriteErrorToEventLog("Error in PerformImpedanceGateConversion of GraphtypeConversion.cs", ex);
            }
        }
        #endregion
    }
}
