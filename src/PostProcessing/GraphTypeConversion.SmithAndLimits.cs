/*
 * Turns complex trace data, both live and memory, into the float display buffers used by
 * log-magnitude, log-polar and Smith charts, and adds helpers for markers, limit checks, level
 * searches and statistics. A conversion reads a complex buffer (the trace's InOutDataAfterMFGC,
 * MemoryInOutBuf for memory, or GateRawBuf for the gate). It writes the upper and lower lists of
 * FinalData, MemoryData or GateData, and then records the written range in StartIndex and
 * StopIndex. Live conversions cover StartProcessIndex..StopProcessIndex, which are overridden here
 * to follow the MFGC, group delay or smoothing display windows. Memory conversions cover the whole
 * memory buffer, clipped to the upper list. The marker, search and statistics methods read the
 * buffers that these conversions have filled.
 */
using System;
using System.Collections.Generic;
using System.Security.Policy;
using CenterSpace.NMath.Core;
using ObneTec;
namespace VallaLio.Impl.PostProcessing
{
    internal partial class GraphTypeConversion : PostProcessingControlBase
    {
        #region Private Methods
        // log polar calculations for memory
        private void PerformMemoryLogPolarConversion()
        {
            try
            {
                // The upper list receives magnitude in dB and the lower list receives an angle in
                // degrees. Both lists belong to MemoryData, not FinalData, so the live trace
                // buffers are untouched.
                List<float> finalDataBufferUpper = MemoryData[MTEnum.FinalDataEnum.RealUpper];
                List<float> finalDataBufferLower = MemoryData[MTEnum.FinalDataEnum.ImagLower];
                ITrace currTrace = ChannelComponents.TraceCollection[(int)TraceNum];
                List<FloatComplex> memoryDataBufUsed = MemoryInOutBuf;

                // Memory is always processed from index 0, whatever the live processing window is.
                // The last index is the smaller of the two buffer ends. For example, 401 memory
                // points with a 201-entry upper list give stopIndex 200. An empty memory buffer
                // gives stopIndex -1, so the loop never runs.
                int startIndex = 0;
                int stopIndex = MemoryInOutBuf.Count - 1;
                if (stopIndex > finalDataBufferUpper.Count - 1)
                {
                    stopIndex = finalDataBufferUpper.Count - 1;
                }

                // Optimization
                float pO = ParentTrace.Scaling.PhaseOffset;
                // The phase offset defines a 360-degree window of pO-180..pO+180. Angles from
                // Atan2 lie in -180..180 and are shifted by one turn when they fall outside this
                // window. For example, pO = 90 gives lowerPo = -90 and upperPo = 270.
                float upperPo = pO + 180;
                float lowerPo = pO - 180;

                // The chart mode and the angle span are read once before the loop, so every point
                // in one pass uses the same polar setup.
                IPolarSetup polarSetup = SysCtrl.ChannelCollection[ChanNum].PolarSetup;
                MTEnum.PolarChartMode chartType = polarSetup.ChartType;
                double startAngle = polarSetup.StartAngle;
                double stopAngle = polarSetup.StopAngle;

                // The warning flag is evaluated once per pass and handed to each
                // CheckIfNaNOrInfinity call instead of being queried per point.
                bool doWarning = DisplayDataErrorWarning();

                // 10*log10(re²+im²) equals 20*log10 of the magnitude. For example, 0.1+0j gives
                // 10*log10(0.01) = -20 dB. A zero sample gives log10(0), which is negative
                // infinity, and this value then goes through CheckIfNaNOrInfinity.
                for (int i = startIndex; i <= stopIndex; i++)
                {
                    // Log Magnitude Conversion
                    finalDataBufferUpper[i] = (float)(10 * NMathFunctions.Log10(memoryDataBufUsed[i].Real * memoryDataBufUsed[i].Real +
                              memoryDataBufUsed[i].Imag * memoryDataBufUsed[i].Imag));

                    // Polar
                    if (chartType == MTEnum.PolarChartMode.DataPoints)
                    {
                        // Atan2 returns radians in -π..π, and the factor 180/π converts this to
                        // degrees in -180..180.
                        finalDataBufferLower[i] = (float)(57.29578 * NMathFunctions.Atan2(memoryDataBufUsed[i].Imag, memoryDataBufUsed[i].Real));
                        // This wrap applies only when the offset is non-zero. With pO = 90, an
                        // angle of -120 is below -90 and becomes 240. With pO = -90, an angle of
                        // 120 is above 90 and becomes -240.
                        if (pO > 0 && finalDataBufferLower[i] < lowerPo)
                        {
                            finalDataBufferLower[i] += 360;
                        }
                        else if (pO < 0 && finalDataBufferLower[i] > upperPo)
                        {
                            finalDataBufferLower[i] -= 360;
                        }
                    }
                    else
                    {
                        // In the non-DataPoints modes the lower list holds no phase. It holds an
                        // angle spread evenly from StartAngle to StopAngle across the display
                        // points. For example, start 0, stop 360 and 201 points give denom 200, so
                        // i = 100 maps to 180 degrees.
                        double range = stopAngle - startAngle;
                        int denom = ProcessingParams.DisplayNumPoints - 1;
                        double val = (double)startAngle + ((double)range * (double)(i - 0) / denom);
                        finalDataBufferLower[i] = (float)val;
                    }
                    // Both lists are checked after the wrap or spread step, so any correction
                    // applies to the final stored value.
                    CheckIfNaNOrInfinity(ref finalDataBufferUpper, i, DataType.MemoryData, doWarning);
                    CheckIfNaNOrInfinity(ref finalDataBufferLower, i, DataType.MemoryData, doWarning);
                }

                // The range is published only after the whole loop has finished. If an exception
                // occurs, the earlier range stays in place even though some entries may already be
                // overwritten.
                MemoryData.StartIndex = startIndex;
                MemoryData.StopIndex = stopIndex;
            }
            catch (Exception exc)
            {
                // Any exception, such as an index past the end of the lower list, is logged and
                // swallowed. The method then returns with the buffers partly updated.
                MtELWrapper.WriteErrorToEventLog("Error in PerformMemoryLogPolarConversion of GraphtypeConversion.cs", exc);
            }
        }

        // Log magnitude for non-memory
        private void PerformPowerOutConversion()
        {
            try
            {
                // Only the upper list is written, because a power-out display has a single dB
                // value per point.
                List<float> finalDataBufferUpper = FinalData[MTEnum.FinalDataEnum.RealUpper];
                ITrace currTrace = ChannelComponents.TraceCollection[(int)TraceNum];
                // The source is the trace's data after MFGC, the same buffer that the Smith
                // conversions use.
                List<FloatComplex> currTraceRawDataBuf = currTrace.InOutDataAfterMFGC;
                // These use the overridden properties below, so an active MFGC or smoothing window
                // narrows the range that gets converted.
                int startIndex = StartProcessIndex;
                int stopIndex = StopProcessIndex;
                
                bool doWarning = DisplayDataErrorWarning();

                // Each point becomes 10*log10(re²+im²). For example, 1+1j gives 10*log10(2), which
                // is about 3.01 dB.
                for (int i = startIndex; i <= stopIndex; i++)
                {
                    // Log Magnitude Conversion
                    finalDataBufferUpper[i] = (float)(10 * NMathFunctions.Log10(currTraceRawDataBuf[i].Real * currTraceRawDataBuf[i].Real +
                             currTraceRawDataBuf[i].Imag * currTraceRawDataBuf[i].Imag));

                    CheckIfNaNOrInfinity(ref finalDataBufferUpper, i, DataType.Data, doWarning);
                }

                // The gate is recomputed only when it is shown, CalculateTDGate reads true and
                // gate data exists. SetCalculateTDGate(false) is then called, so this branch runs
                // again only once CalculateTDGate reads true again.
                if (ParentTrace.HasGateShown && ParentTrace.CalculateTDGate && currTrace.GateRawBuf.Count > 0)
                {
                    // The gate always covers display points 0..DisplayNumPoints-1, independent of
                    // the live processing window.
                    PerformPowerOutGateConversion(0, processingParams.DisplayNumPoints - 1, GateData, currTrace.GateRawBuf);
                    SetCalculateTDGate(false);
                }

                // The indices are set before the data-ready event fires, so listeners see the
                // range that was just written. The event call casts FinalData to the concrete
                // FinalData type. If the instance is of another type, the cast yields null, and
                // the resulting exception is caught and logged below.
                FinalData.StartIndex = startIndex;
                FinalData.StopIndex = stopIndex;
                (FinalData as FinalData).FireDataReadyEvent(finalDataBufferUpper, startIndex, stopIndex);
            }
            catch (Exception exc)
            {
                MtELWrapper.WriteErrorToEventLog("Error in PerformPowerOutConversion of GraphtypeConversion.cs", exc);
            }
        }

        /// <summary>
        /// now for TD response gate,the start and stop is fixed to 0 ~ graph point - 1
        /// </summary>
        private void PerformPowerOutGateConversion(int start, int stop, IFinalData inputData, List<FloatComplex> rawData)
        {
            try
            {
                // The gate variant applies the same dB formula but skips the NaN/infinity check
                // and raises no event. The caller passes GateData and GateRawBuf, and both must
                // hold at least stop+1 entries.
                List<float> finalDataBufferUpper = inputData[MTEnum.FinalDataEnum.RealUpper];
                for (int i = start; i <= stop; i++)
                {
                    // Log Magnitude Conversion
                    finalDataBufferUpper[i] = (float)(10 * NMathFunctions.Log10(rawData[i].Real * rawData[i].Real +
                             rawData[i].Imag * rawData[i].Imag));
                }

                // The range is recorded on the passed-in data object, not on FinalData.
                inputData.StartIndex = start;
                inputData.StopIndex = stop;
            }
            catch (Exception exc)
            {
                MtELWrapper.WriteErrorToEventLog("Error in PerformPwrOutGateConversion of GraphtypeConversion.cs", exc);
            }
        }

        // log magnitude for memory
        private void PerformMemoryPowerOutConversion()
        {
            try
            {
                // This is the memory counterpart of the power-out conversion. It writes only the
                // upper list of MemoryData from MemoryInOutBuf.
                List<float> finalDataBufferUpper = MemoryData[MTEnum.FinalDataEnum.RealUpper];
                List<FloatComplex> memoryDataBufUsed = MemoryInOutBuf;

                int startIndex = 0;
                // The clipping is the same as in the memory log-polar pass: the pass ends at the
                // shorter of the memory buffer and the upper list.
                int stopIndex = MemoryInOutBuf.Count - 1;
                if (stopIndex > finalDataBufferUpper.Count - 1)
                {
                    stopIndex = finalDataBufferUpper.Count - 1;
                }
                bool doWarning = DisplayDataErrorWarning();

                for (int i = startIndex; i <= stopIndex; i++)
                {
                    // Log Magnitude Conversion
                    finalDataBufferUpper[i] = (float)(10 * NMathFunctions.Log10(memoryDataBufUsed[i].Real * memoryDataBufUsed[i].Real +
                              memoryDataBufUsed[i].Imag * memoryDataBufUsed[i].Imag));

                    CheckIfNaNOrInfinity(ref finalDataBufferUpper, i, DataType.MemoryData, doWarning);
                }

                MemoryData.StartIndex = startIndex;
                MemoryData.StopIndex = stopIndex;
            }
            catch (Exception exc)
            {
                MtELWrapper.WriteErrorToEventLog("Error in PerformMemoryPowerOutConversion of GraphtypeConversion.cs", exc);
            }
        }

        /// <summary>
        /// This is read from the channel on every access, so it reflects the current channel
        /// setting. The callers here wrap it as a complex value with a zero imaginary part.
        /// </summary>
        private float ChanRefImped
        {
            get { return SysCtrl.ChannelCollection[ChanNum].ReferenceImpedance; }
        }

        /// <summary>
        /// The precedence is as follows. An active MFGC wins first. Otherwise, for a group delay
        /// graph, First order uses the group delay window, and other orders use the smoothing
        /// window when smoothing is on, else the group delay window. For any other graph, smoothing
        /// is used when on, else the base value.
        /// </summary>
        public override int StartProcessIndex
        {
            get
            {
                // The base value is kept only when none of the overriding windows applies.
                int tempStartProcessIndex = base.StartProcessIndex;
                // A null MFGC is checked first so that IsOn is never read on a missing object.
                if (parentTrace.MFGC != null && parentTrace.MFGC.IsOn)
                {
                    tempStartProcessIndex = parentTrace.MFGC.DisplayStart;
                }
                else if (GraphType == MTEnum.GraphTypeEnum.GroupDelay)
                {
                    if (ParentTrace.GroupDelayOrder == MTEnum.GroupDelayOrderTypeEnum.First)
                    {
                        tempStartProcessIndex = ParentTrace.GroupDelay.DisplayStart;
                    }
                    else if (ParentTrace.Smoothing.IsOn)
                    {
                        tempStartProcessIndex = ParentTrace.Smoothing.DisplayStart;
                    }
                    else
                    {
                        tempStartProcessIndex = ParentTrace.GroupDelay.DisplayStart;
                    }
                }
                else if (ParentTrace.Smoothing.IsOn)
                {
                    tempStartProcessIndex = ParentTrace.Smoothing.DisplayStart;
                }
                return tempStartProcessIndex;
            }
        }

        /// <summary>
        /// This mirrors StartProcessIndex branch for branch, so that start and stop always come
        /// from the same window. A change to one property needs the same change in the other.
        /// </summary>
        public override int StopProcessIndex
        {
            get
            {
                int tempStopProcessIndex = base.StopProcessIndex;
                if ((ParentTrace.MFGC != null) && parentTrace.MFGC.IsOn)
                {
                    tempStopProcessIndex = parentTrace.MFGC.DisplayStop;
                }
                else if (GraphType == MTEnum.GraphTypeEnum.GroupDelay)
                {
                    if (ParentTrace.GroupDelayOrder == MTEnum.GroupDelayOrderTypeEnum.First)
                    {
                        tempStopProcessIndex = ParentTrace.GroupDelay.DisplayStop;
                    }
                    else if (ParentTrace.Smoothing.IsOn)
                    {
                        tempStopProcessIndex = ParentTrace.Smoothing.DisplayStop;
                    }
                    else
                    {
                        tempStopProcessIndex = ParentTrace.GroupDelay.DisplayStop;
                    }
                }
                else if (ParentTrace.Smoothing.IsOn)
                {
                    tempStopProcessIndex = ParentTrace.Smoothing.DisplayStop;
                }
                return tempStopProcessIndex;
            }
        }

        /// <summary>
        /// The raw complex values are copied unchanged into the upper (real) and lower (imaginary)
        /// lists of FinalData. The impedance transform is applied here only to the gate data, and
        /// for markers in GetSmithImpedanceMrkr.
        /// </summary>
        private void PerformSmithImpedanceRealImagConversion()
        {
            try
            {
                FloatComplex aeRefImped = new FloatComplex(ChanRefImped, 0);
                List<float> finalDataBufferUpper = FinalData[MTEnum.FinalDataEnum.RealUpper];
                List<float> finalDataBufferLower = FinalData[MTEnum.FinalDataEnum.ImagLower];
                ITrace currTrace = ChannelComponents.TraceCollection[(int)TraceNum];
                List<FloatComplex> currTraceRawDataBuf = currTrace.InOutDataAfterMFGC;
                // The window is read before the lock is taken. The lock guards only the copy loop.
                int startIndex = StartProcessIndex;
                int stopIndex = StopProcessIndex;

                // The lock is taken on the InOutDataAfterMFGC list object itself.
                // GetAppropriateDataBufferToUse locks on the InOutDataAfterMFGC list of
                // GetCurrentTrace(), so code that locks on the same object cannot run during the
                // copy.
                lock ((object)(currTrace.InOutDataAfterMFGC))
                {

                    bool doWarning = DisplayDataErrorWarning();

                    for (int i = startIndex; i <= stopIndex; i++)
                    {
                        finalDataBufferUpper[i] = currTraceRawDataBuf[i].Real; // real part
                        finalDataBufferLower[i] = currTraceRawDataBuf[i].Imag; // imaginary part

                        CheckIfNaNOrInfinity(ref finalDataBufferUpper, i, DataType.Data, doWarning);
                        CheckIfNaNOrInfinity(ref finalDataBufferLower, i, DataType.Data, doWarning);
                    }
                }

                // The gate rule is the same as in the power-out conversion: it runs once per
                // CalculateTDGate request and covers all display points.
                if (ParentTrace.HasGateShown && ParentTrace.CalculateTDGate && currTrace.GateRawBuf.Count > 0)
                {
                    PerformSmithImpedanceRealImagGateConversion(0, processingParams.DisplayNumPoints - 1, GateData, currTrace.GateRawBuf);
                    SetCalculateTDGate(false);
                }

                FinalData.StartIndex = startIndex;
                FinalData.StopIndex = stopIndex;
            }
            catch (Exception exc)
            {
                MtELWrapper.WriteErrorToEventLog("Error in PerformSmithImpedanceRealImagConversion of GraphtypeConversion.cs", exc);
            }
        }

        /// <summary>
        /// Each gate reflection coefficient Γ is converted to impedance using Z = Z0(1+Γ)/(1−Γ),
        /// with Z0 taken from the channel as a real value.
        /// </summary>
        private void PerformSmithImpedanceRealImagGateConversion(int start, int stop, IFinalData inputData, List<FloatComplex> rawData)
        {
            try
            {
                FloatComplex aeRefImped = new FloatComplex(ChanRefImped, 0);
                List<float> finalDataBufferUpper = inputData[MTEnum.FinalDataEnum.RealUpper];
                List<float> finalDataBufferLower = inputData[MTEnum.FinalDataEnum.ImagLower];

                for (int i = start; i <= stop; i++)
                {
                    // The denominator is |1−Γ|². When Γ = 1+0j it is zero, and the float division
                    // yields infinity or NaN rather than throwing.
                    float denom = (1 - rawData[i].Real) * (1 - rawData[i].Real) +
                                  rawData[i].Imag * rawData[i].Imag;
                    // numerReal is 1−|Γ|². Together with 2·Im(Γ) it forms (1+Γ)(1−Γ*), which is
                    // multiplied by Z0 and divided by |1−Γ|².
                    float numerReal = 1 - rawData[i].Real * rawData[i].Real -
                                           rawData[i].Imag * rawData[i].Imag;

                    // A worked case: Γ = 0.5+0j and Z0 = 50 give denom 0.25 and numerReal 0.75, so
                    // realA = 0.75·50/0.25 = 150 and imagA = 0. That is, Z = 150 Ω.
                    float realA = (numerReal * aeRefImped.Real - 2 * aeRefImped.Imag * rawData[i].Imag) / denom;
                    float imagA = (2 * rawData[i].Imag * aeRefImped.Real + numerReal * aeRefImped.Imag) / denom;

                    finalDataBufferUpper[i] = realA; // real part
                    finalDataBufferLower[i] = imagA; // imaginary part
                }

                // No NaN/infinity check is made on the gate output. Only the range is recorded.
                inputData.StartIndex = start;
                inputData.StopIndex = stop;
            }
            catch (Exception exc)
            {
                MtELWrapper.WriteErrorToEventLog("Error in PerformSmithImpedanceRealImagGateConversion of GraphtypeConversion.cs", exc);
            }

        }

        /// <summary>
        /// Calculates marker values from raw data
        /// </summary>
        internal void GetSmithImpedanceMrkr(float index, ref float upperValue, ref float lowerValue, IFinalData data, bool useMem)
        {
            try
            {
                // The fractional marker position is truncated toward zero. For example, 12.7 reads
                // point 12.
                int dataIndex = (int)index;
                // The bound is checked against the converted data count, but the values are read
                // from the raw buffer. Indices at or past the count leave upperValue and
                // lowerValue unchanged.
                if (dataIndex < data.RealValues.Count)
                {
                    // This impedance may have a non-zero imaginary part. The formula below
                    // multiplies it in as a full complex Z0.
                    FloatComplex aeRefImped = GetAppropriateTraceImpedance();
                    ITrace currTrace = ChannelComponents.TraceCollection[(int)TraceNum];
                    List<FloatComplex> currTraceRawDataBuf = currTrace.InOutDataAfterMFGC;
                    // When useMem is set, the memory raw buffer is used instead of the live data
                    // after MFGC.
                    if (useMem)
                    {
                        currTraceRawDataBuf = currTrace.MemoryRawBuf;
                    }
                    // If the point is not ready, the method returns early and the ref outputs keep
                    // their incoming values.
                    if (!DataPointReady(currTraceRawDataBuf.Count, "GetSmithImpedanceMrkr"))
                    {
                        return;
                    }
                    // This is the same Γ to Z transform as the gate conversion, evaluated for one
                    // point. For example, Γ = 0.5+0j with Z0 = 50+0j gives 150+0j.
                    float denom = (1 - currTraceRawDataBuf[dataIndex].Real) * (1 - currTraceRawDataBuf[dataIndex].Real) +
                                  currTraceRawDataBuf[dataIndex].Imag * currTraceRawDataBuf[dataIndex].Imag;
                    float numerReal = 1 - currTraceRawDataBuf[dataIndex].Real * currTraceRawDataBuf[dataIndex].Real -
                                           currTraceRawDataBuf[dataIndex].Imag * currTraceRawDataBuf[dataIndex].Imag;

                    float realA = (numerReal * aeRefImped.Real - 2 * aeRefImped.Imag * currTraceRawDataBuf[dataIndex].Imag) / denom;
                    float imagA = (2 * currTraceRawDataBuf[dataIndex].Imag * aeRefImped.Real + numerReal * aeRefImped.Imag) / denom;

                    upperValue = realA;
                    lowerValue = imagA;
                }
            }
            catch (Exception exc)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetSmithImpedanceMrkr of GraphtypeConversion.cs", exc);
            }
        }

        // non-log magnitude for memory
        private void PerformMemorySmithImpedanceRealImagConversion()
        {
            // The memory counterpart copies MemoryInOutBuf real and imaginary parts unchanged into
            // MemoryData, over the clipped full-buffer range.
            try
            {
                FloatComplex aeRefImped = new FloatComplex(ChanRefImped, 0);
                List<float> finalDataBufferUpper = MemoryData[MTEnum.FinalDataEnum.RealUpper];
                List<float> finalDataBufferLower = MemoryData[MTEnum.FinalDataEnum.ImagLower];
                List<FloatComplex> memoryDataBufUsed = MemoryInOutBuf;

                // The range starts at 0 and ends at the shorter of the memory buffer and the upper
                // list.
                int startIndex = 0;
                int stopIndex = MemoryInOutBuf.Count - 1;
                if (stopIndex > finalDataBufferUpper.Count - 1)
                {
                    stopIndex = finalDataBufferUpper.Count - 1;
                }
                bool doWarning = DisplayDataErrorWarning();

                for (int i = startIndex; i <= stopIndex; i++)
                {
                    finalDataBufferUpper[i] = memoryDataBufUsed[i].Real; // real part
                    finalDataBufferLower[i] = memoryDataBufUsed[i].Imag; // imaginary part

                    CheckIfNaNOrInfinity(ref finalDataBufferUpper, i, DataType.MemoryData, doWarning);
                    CheckIfNaNOrInfinity(ref finalDataBufferLower, i, DataType.MemoryData, doWarning);
                }

                MemoryData.StartIndex = startIndex;
                MemoryData.StopIndex = stopIndex;
            }
            catch (Exception exc)
            {
                MtELWrapper.WriteErrorToEventLog("Error in PerformMemorySmithImpedanceRealImagConversion of GraphtypeConversion.cs", exc);
            }
        }

        // non-log magnitude
        private void PerformSmithAdmittanceRealImagConversion()
        {
            // Like the impedance version, this stores raw real and imaginary parts unchanged. The
            // admittance transform is done only in the gate variant and in GetSmithAdmittanceMrkr.
            try
            {

                FloatComplex aeRefImped = new FloatComplex(ChanRefImped, 0);
                List<float> finalDataBufferUpper = FinalData[MTEnum.FinalDataEnum.RealUpper];
                List<float> finalDataBufferLower = FinalData[MTEnum.FinalDataEnum.ImagLower];
                List<float> finalDataConjSqr = FinalData.ConjugateSquare;
                ITrace currTrace = ChannelComponents.TraceCollection[(int)TraceNum];
                List<FloatComplex> currTraceRawDataBuf = currTrace.InOutDataAfterMFGC;

                int startIndex = StartProcessIndex;
                int stopIndex = StopProcessIndex;

                bool doWarning = DisplayDataErrorWarning();

                for (int i = startIndex; i <= stopIndex; i++)
                {
                    finalDataBufferUpper[i] = currTraceRawDataBuf[i].Real; // real part
                    finalDataBufferLower[i] = currTraceRawDataBuf[i].Imag; // imaginary part

                    CheckIfNaNOrInfinity(ref finalDataBufferUpper, i, DataType.Data, doWarning);
                    CheckIfNaNOrInfinity(ref finalDataBufferLower, i, DataType.Data, doWarning);
                }

                // The gate is filled with admittance values, including ConjugateSquare, across all
                // display points, and the flag is then cleared.
                if (ParentTrace.HasGateShown && ParentTrace.CalculateTDGate && currTrace.GateRawBuf.Count > 0)
                {
                    PerformSmithAdmittanceRealImagGateConversion(0, processingParams.DisplayNumPoints - 1, GateData, currTrace.GateRawBuf);
                    SetCalculateTDGate(false);
                }

                FinalData.StartIndex = startIndex;
                FinalData.StopIndex = stopIndex;
            }
            catch (Exception exc)
            {
                MtELWrapper.WriteErrorToEventLog("Error in PerformSmithAdmittanceRealImagConversion of GraphtypeConversion.cs", exc);
            }
        }

        /// <summary>
        /// Each gate point is taken from Γ to Z exactly as in the impedance gate conversion, and
        /// then inverted to Y = 1/Z.
        /// </summary>
        private void PerformSmithAdmittanceRealImagGateConversion(int start, int stop, IFinalData inputData, List<FloatComplex> rawData)
        {
            try
            {

                FloatComplex aeRefImped = new FloatComplex(ChanRefImped, 0);
                List<float> finalDataBufferUpper = inputData[MTEnum.FinalDataEnum.RealUpper];
                List<float> finalDataBufferLower = inputData[MTEnum.FinalDataEnum.ImagLower];
                List<float> finalDataConjSqr = inputData.ConjugateSquare;

                for (int i = start; i <= stop; i++)
                {
                    float denom = (1 - rawData[i].Real) * (1 - rawData[i].Real) +
                                  rawData[i].Imag * rawData[i].Imag;
                    float numerReal = 1 - rawData[i].Real * rawData[i].Real -
                                           rawData[i].Imag * rawData[i].Imag;

                    float realA = (numerReal * aeRefImped.Real - 2 * aeRefImped.Imag * rawData[i].Imag) / denom;
                    float imagA = (2 * rawData[i].Imag * aeRefImped.Real + numerReal * aeRefImped.Imag) / denom;
                    // Here denom is reused to hold |Z|². Since 1/Z = conj(Z)/|Z|², the real part
                    // is divided by |Z|² and the imaginary part is negated.
                    denom = realA * realA + imagA * imagA;
                    // |Z|² is also stored per point in the ConjugateSquare list of the passed data
                    // object.
                    finalDataConjSqr[i] = denom;
                    // A worked case: Z = 150+0j gives |Z|² = 22500, so the upper value is
                    // 150/22500 ≈ 0.00667 and the lower value is 0. A point where Z = 0 gives a
                    // zero divisor here.
                    finalDataBufferUpper[i] = realA / denom;
                    finalDataBufferLower[i] = -imagA / denom;
                }

                inputData.StartIndex = start;
                inputData.StopIndex = stop;
            }
            catch (Exception exc)
            {
                MtELWrapper.WriteErrorToEventLog("Error in PerformSmithAdmittanceRealImagGateConversion of GraphtypeConversion.cs", exc);
            }
        }

        /// <summary>
        /// Calculates marker values from raw data
        /// </summary>
        internal void GetSmithAdmittanceMrkr(float index, ref float upperValue, ref float lowerValue, IFinalData data, bool useMem)
        {
            try
            {
                // The position is truncated and bounds-checked as in GetSmithImpedanceMrkr, and an
                // out-of-range index leaves the outputs unchanged.
                int dataIndex = (int)index;
                if (dataIndex < data.RealValues.Count)
                {
                    FloatComplex aeRefImped = GetAppropriateTraceImpedance();
                    ITrace currTrace = ChannelComponents.TraceCollection[(int)TraceNum];
                    List<FloatComplex> currTraceRawDataBuf = currTrace.InOutDataAfterMFGC;
                    if (useMem)
                    {
                        currTraceRawDataBuf = currTrace.MemoryRawBuf;
                    }
                    if (!DataPointReady(currTraceRawDataBuf.Count, "GetSmithAdmittanceMrkr"))
                    {
                        return;
                    }

                    float denom = (1 - currTraceRawDataBuf[dataIndex].Real) * (1 - currTraceRawDataBuf[dataIndex].Real) +
                                   currTraceRawDataBuf[dataIndex].Imag * currTraceRawDataBuf[dataIndex].Imag;
                    float numerReal = 1 - currTraceRawDataBuf[dataIndex].Real * currTraceRawDataBuf[dataIndex].Real -
                                           currTraceRawDataBuf[dataIndex].Imag * currTraceRawDataBuf[dataIndex].Imag;

                    float realA = (numerReal * aeRefImped.Real - 2 * aeRefImped.Imag * currTraceRawDataBuf[dataIndex].Imag) / denom;
                    float imagA = (2 * currTraceRawDataBuf[dataIndex].Imag * aeRefImped.Real + numerReal * aeRefImped.Imag) / denom;
                    // The point is inverted from impedance to admittance the same way as the gate
                    // conversion. For example, Z = 150 Ω gives about 0.00667 S with zero imaginary
                    // part.
                    denom = realA * realA + imagA * imagA;
                    upperValue = realA / denom;
                    lowerValue = -imagA / denom;
                }
            }
            catch (Exception exc)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetSmithAdmittanceMrkr of GraphtypeConversion.cs", exc);
            }
        }

        // non-log magnitude for memory
        private void PerformMemorySmithAdmittanceRealImagConversion()
        {
            // The memory counterpart copies MemoryInOutBuf real and imaginary parts unchanged into
            // MemoryData. Its ConjugateSquare list is fetched but not written in this pass.
            try
            {

                FloatComplex aeRefImped = new FloatComplex(ChanRefImped, 0);
                List<float> finalDataBufferUpper = MemoryData[MTEnum.FinalDataEnum.RealUpper];
                List<float> finalDataBufferLower = MemoryData[MTEnum.FinalDataEnum.ImagLower];
                List<float> finalDataConjSqr = MemoryData.ConjugateSquare;
                List<FloatComplex> memoryDataBufUsed = MemoryInOutBuf;

                int startIndex = 0;
                int stopIndex = MemoryInOutBuf.Count - 1;
                if (stopIndex > finalDataBufferUpper.Count - 1)
                {
                    stopIndex = finalDataBufferUpper.Count - 1;
                }
                bool doWarning = DisplayDataErrorWarning();

                for (int i = startIndex; i <= stopIndex; i++)
                {
                    finalDataBufferUpper[i] = memoryDataBufUsed[i].Real; // real part
                    finalDataBufferLower[i] = memoryDataBufUsed[i].Imag; // imaginary part

                    CheckIfNaNOrInfinity(ref finalDataBufferUpper, i, DataType.MemoryData, doWarning);
                    CheckIfNaNOrInfinity(ref finalDataBufferLower, i, DataType.MemoryData, doWarning);
                }

                MemoryData.StartIndex = startIndex;
                MemoryData.StopIndex = stopIndex;
            }
            catch (Exception exc)
            {
                MtELWrapper.WriteErrorToEventLog("Error in PerformMemorySmithAdmittanceRealImagConversion of GraphtypeConversion.cs", exc);
            }
        }

        /// <summary>
        /// The trace's own FinalData is handed to its limit controller. Unlike the other methods
        /// here there is no try/catch, so any exception reaches the caller.
        /// </summary>
        private void PerformLimitDetection()
        {
            ParentTrace.LimitController.ProcessLimit(parentTrace.FinalData);
        }

        /// <summary>
        /// Only markers that are switched on are refreshed, and only when they fall inside the
        /// current processing window. This limits marker updates to points that were just
        /// converted.
        /// </summary>
        private void UpdateMarker()
        {
            try
            {
                foreach (IMarker refMarker in ParentTrace.MarkerCollection)
                {
                    if ( refMarker.IsOn)
                    {
                        // In discrete mode the marker position is compared as-is against the
                        // window bounds.
                        if (ParentTrace.MarkerCollection.IsDiscreteMode)
                        {
                            if (refMarker.MarkerDataPointValue >= StartProcessIndex && refMarker.MarkerDataPointValue <= StopProcessIndex) // marker is within range
                            {
                                ((Marker)refMarker).UpdateMarker();
                            }
                        }
                        else
                        {
                            // In continuous mode the marker sits between points. The point above
                            // it is used, so 12.3 becomes 13, and that point must lie inside the
                            // window for the marker to update.
                            double nextIndex = System.Math.Ceiling(refMarker.MarkerDataPointValue);
                            if (nextIndex >= StartProcessIndex && nextIndex <= StopProcessIndex)                               
                            {
                                ((Marker)refMarker).UpdateMarker();
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                MtELWrapper.WriteErrorToEventLog("Error in UpdateMarker of GraphtypeConversion.cs", exc);
            }
        }

        /// <summary>
        /// This returns the converted list that level searches should scan. It returns null when
        /// GraphType matches no case, or when an exception is logged.
        /// </summary>
        internal List<float> GetAppropriateDataBufferToUse()
        {
            List<float> thisDataBufferToSearch = null;
            try
            {
                // The lock is held while choosing the buffer, so a Smith conversion locking the
                // same list cannot be mid-copy. The returned list is used after the lock is
                // released.
                lock ((object)GetCurrentTrace().InOutDataAfterMFGC)
                {
                    IFinalData theData = this.FinalData;
                    // When the trace is viewing memory, the search uses MemoryData instead of the
                    // live FinalData.
                    if (ParentTrace.ViewTraceMode == MTEnum.ViewTraceEnum.MemoryTrace)
                    {
                        theData = this.MemoryData;
                    }
                    List<float> realData = theData[MTEnum.FinalDataEnum.RealUpper];
                    List<float> imagData = theData[MTEnum.FinalDataEnum.ImagLower];
                    // Only Polar, Swr and Reactance pick the lower list. Every other listed type
                    // picks the upper list.
                    switch (GraphType)
                    {
                        case MTEnum.GraphTypeEnum.LogPolar:
                        case MTEnum.GraphTypeEnum.SmithImpedanceAngleMag:
                        case MTEnum.GraphTypeEnum.SmithAdmittanceAngleMag:
                        case MTEnum.GraphTypeEnum.SmithImpedance:
                        case MTEnum.GraphTypeEnum.SmithAdmittance:
                        case MTEnum.GraphTypeEnum.SmithImpedanceAnglePerdiod:
                        case MTEnum.GraphTypeEnum.SmithAdmittanceAnglePeriod:
                            thisDataBufferToSearch = realData;
                            break;
                        case MTEnum.GraphTypeEnum.Polar:
                        case MTEnum.GraphTypeEnum.Swr:
                        case MTEnum.GraphTypeEnum.Reactance:
                            // For Polar the lower buffer is searched, even though the existing
                            // note says it is zero for that type.
                            thisDataBufferToSearch = imagData; // imaginary data is set to 0 for the first and equals to imag component of Z for the last two
                            break;

                        case MTEnum.GraphTypeEnum.LogMagnitude:
                        case MTEnum.GraphTypeEnum.Phase:
                        case MTEnum.GraphTypeEnum.GroupDelay:
                        case MTEnum.GraphTypeEnum.Linear:
                        case MTEnum.GraphTypeEnum.LinearMag:
                        case MTEnum.GraphTypeEnum.SmithReflectionCoefficient:
                        case MTEnum.GraphTypeEnum.RealAndImaginary:
                        case MTEnum.GraphTypeEnum.ExpandedPhase:
                            thisDataBufferToSearch = realData; // real data equals to dB for LOG Mag, phase, equals to Mag for Linear, and for the rest, it is not applicable
                            break;
                        case MTEnum.GraphTypeEnum.Resistance:
                        case MTEnum.GraphTypeEnum.RealImp:
                            thisDataBufferToSearch = realData;
                            break;
                        case MTEnum.GraphTypeEnum.Admittance:
                        case MTEnum.GraphTypeEnum.ImaginaryImp:
                            thisDataBufferToSearch = realData;
                            break;
                        case MTEnum.GraphTypeEnum.Conductance:
                            thisDataBufferToSearch = realData;
                            break;
                        case MTEnum.GraphTypeEnum.Susceptance:
                            thisDataBufferToSearch = realData;
                            break;
                        case MTEnum.GraphTypeEnum.VoltageStanding:
                            thisDataBufferToSearch = realData;
                            break;
                        case MTEnum.GraphTypeEnum.PhaseStanding:
                            thisDataBufferToSearch = realData;
                            break;
                        case MTEnum.GraphTypeEnum.Distance:
                            thisDataBufferToSearch = realData;
                            break;
                        case MTEnum.GraphTypeEnum.Return:
                        case MTEnum.GraphTypeEnum.Transmission:
                            thisDataBufferToSearch = realData;
                            break;
                        case MTEnum.GraphTypeEnum.Amplitude:
                        case MTEnum.GraphTypeEnum.Pwrout:
                        case MTEnum.GraphTypeEnum.InputPower:
                        case MTEnum.GraphTypeEnum.LnMagnitude:
                        case MTEnum.GraphTypeEnum.SqrtPowerOut:
                        case MTEnum.GraphTypeEnum.VSWR:
                        case MTEnum.GraphTypeEnum.Real:
                            thisDataBufferToSearch = realData; // only the upper data are used
                            break;
                    }
                }
            }
            catch (Exception exc)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetAppropriateDataBufferToUse of GraphtypeConversion.cs", exc);
            }
            return thisDataBufferToSearch;
        }

        /// <summary>
        /// This finds two crossings of SearchValue, both to the left of StartIndex. The nearer
        /// crossing goes to RightResult and the next one further left goes to LeftResult. Each
        /// crossing is a pair of adjacent indices whose values bracket the target, inclusive,
        /// whether the data rises or falls.
        /// </summary>
        internal void FindAppropriateLeftRightIndexTraversingLeft(List<float> data, ISearchLeftRightProp prop,
                                                    ref ISearchLeftRightResult result, ref bool targetFound)
        {
            try
            {
                bool firstIndexFound = false;
                bool secondIndexFound = false;
                float targetVal = prop.SearchValue;
                int startIndex = prop.StartIndex;
                int endLimit = prop.MaxRange;
                int indexFound1 = 0;
                int indexFound2 = 0;
                int minRange = prop.MinRange;
                // MinRange is clamped to 0. The loops stop while i > minRange, so i-1 never goes
                // below 0. StartIndex itself must be a valid index into data.
                if (minRange < 0) minRange = 0;
                // ----------Find First-------------------
                for (int i = startIndex; i > minRange; i--)
                {
                    // A worked case: data [0,2,4,2,0] with target 3 and start 4. i = 4 tests
                    // (2,0), which does not bracket. i = 3 tests (4,2), which does, so RightResult
                    // becomes indices 2 and 3.
                    if ((targetVal <= data[i] && targetVal >= data[i - 1])
                        || (targetVal >= data[i] && targetVal <= data[i - 1]))
                    {
                        indexFound2 = i;
                        indexFound1 = i - 1;
                        firstIndexFound = true;
                        ISearchResult refSearchResult = new SearchResult(indexFound1, data[indexFound1], indexFound2, data[indexFound2]);
                        result.RightResult = refSearchResult;
                        break;
                    }
                }



                // -------------- Find second----------------------------------

                if (firstIndexFound)
                {
                    // The second scan resumes at the lower index of the first hit. In the example
                    // it starts at 2 and finds (2,4) at indices 1 and 2 for LeftResult. If data at
                    // that index equals the target exactly, the two results share that point.
                    startIndex = indexFound1;
                    for (int i = startIndex; i > minRange; i--)
                    {
                        if ((targetVal <= data[i] && targetVal >= data[i - 1])
                            || (targetVal >= data[i] && targetVal <= data[i - 1]))
                        {
                            indexFound2 = i;
                            indexFound1 = i - 1;
                            secondIndexFound = true;
                            ISearchResult refSearchResult = new SearchResult(indexFound1, data[indexFound1], indexFound2, data[indexFound2]);
                            result.LeftResult = refSearchResult;
                            break;
                        }
                    }
                }

                // targetFound is true only when both crossings exist. RightResult may already be
                // filled even when targetFound ends up false.
                if (firstIndexFound && secondIndexFound != false)
                {
                    targetFound = true;
                }
                else
                {
                    targetFound = false;
                }
            }
            catch (Exception exc)
            {
                MtELWrapper.WriteErrorToEventLog("Error in FindAppropriateLeftRightIndex of GraphtypeConversion.cs", exc);
            }

        }

        /// <summary>
        /// This finds one crossing on each side of StartIndex. The rightward scan over i..i+1 stops
        /// before MaxRange, and its pair goes to RightResult. The leftward scan over i-1..i stops
        /// above MinRange, and its pair goes to LeftResult. MaxRange must be at most the last
        /// index, because data[i+1] is read.
        /// </summary>
        internal void FindAppropriateLeftRightIndex(List<float> data, ISearchLeftRightProp prop,
                                                    ref ISearchLeftRightResult result, ref bool targetFound)
        {
            try
            {
                bool firstIndexFound = false;
                bool secondIndexFound = false;
                float targetVal = prop.SearchValue;
                int startIndex = prop.StartIndex;
                int endLimit = prop.MaxRange;
                int indexFound1 = 0;
                int indexFound2 = 0;
                int minRange = prop.MinRange;
                if (minRange < 0) minRange = 0;
                // ----------Find First-------------------
                for (int i = startIndex; i < endLimit; i++)
                {
                    // A worked case: data [0,2,4,2,0] with target 3, start 2 and MaxRange 4. i = 2
                    // tests 4 and 2, which bracket 3, so RightResult becomes indices 2 and 3.
                    if ((targetVal <= data[i] && targetVal >= data[i + 1])
                       || (targetVal >= data[i] && targetVal <= data[i + 1]))
                    {
                        indexFound2 = i + 1;
                        indexFound1 = i;
                        firstIndexFound = true;
                        ISearchResult refSearchResult = new SearchResult(indexFound1, data[indexFound1], indexFound2, data[indexFound2]);
                        result.RightResult = refSearchResult;
                        break;
                    }
                }


                // -------------- Find second----------------------------------

                if (firstIndexFound)
                {
                    // The left scan restarts at StartIndex rather than at the right hit. In the
                    // example it tests indices 1 and 2 (2 and 4) and sets LeftResult there. A
                    // target equal to data[StartIndex] makes both results touch StartIndex.
                    for (int i = startIndex; i > minRange; i--)
                    {
                        if ((targetVal <= data[i] && targetVal >= data[i - 1])
                            || (targetVal >= data[i] && targetVal <= data[i - 1]))
                        {
                            indexFound2 = i;
                            indexFound1 = i - 1;
                            secondIndexFound = true;
                            ISearchResult refSearchResult = new SearchResult(indexFound1, data[indexFound1], indexFound2, data[indexFound2]);
                            result.LeftResult = refSearchResult;
                            break;
                        }
                    }
                }

                // Both sides must be found for targetFound to be true. Exceptions, such as an
                // index past the data end, are logged and leave targetFound as it was.
                if (firstIndexFound && secondIndexFound != false)
                {
                    targetFound = true;
                }
                else
                {
                    targetFound = false;
                }
            }
            catch (Exception exc)
            {
                MtELWrapper.WriteErrorToEventLog("Error in FindAppropriateLeftRightIndex of GraphtypeConversion.cs", exc);
            }
        }

        /// <summary>
        /// Calculates statistic values from the converted data
        /// </summary>
        private void GetStatInfo(ref IIStatStruct upperStat, ref IIStatStruct lowerStat, int start, int stop, bool useMem)
        {
            try
            {
                // Peak-to-peak, mean and sample standard deviation are computed over start..stop
                // for both the upper and lower lists, from FinalData or, when useMem is set,
                // MemoryData.
                IFinalData theData = this.FinalData;
                if (useMem)
                {
                    theData = this.MemoryData;
                }
                List<float> realData = theData[MTEnum.FinalDataEnum.RealUpper];
                List<float> imagData = theData[MTEnum.FinalDataEnum.ImagLower];
                // Max and min both start at the first value. Max never drops below min, so a value
                // above max can never also be below min, and the else-if below misses no update.
                double maximumUpperVal = realData[start];
                double minimumUpperVal = realData[start];
                double stdDevU = 0;
                double sumU = 0;
                double maximumLowerVal = imagData[start];
                double minimumLowerVal = imagData[start];
                double stdDevL = 0;
                double sumL = 0;
                // The range is inclusive, so start 10 and stop 12 give 3 elements.
                int numberOfElement = stop - start + 1;
                for (int i = start; i <= stop; i++)
                {
                    if (realData[i] > maximumUpperVal)
                    {
                        maximumUpperVal = realData[i];
                    }
                    else if (realData[i] < minimumUpperVal)
                    {
                        minimumUpperVal = realData[i];
                    }

                    if (imagData[i] > maximumLowerVal)
                    {
                        maximumLowerVal = imagData[i];
                    }
                    else if (imagData[i] < minimumLowerVal)
                    {
                        minimumLowerVal = imagData[i];
                    }
                    sumU = sumU + realData[i];
                    sumL = sumL + imagData[i];
                }
                // The mean is needed before the deviations can be summed, so a second pass over
                // the same range follows.
                double meanValU = 0;
                meanValU = sumU / numberOfElement;
                double meanValL = 0;
                meanValL = sumL / numberOfElement;
                upperStat.PeakToPeakVal = (float)(maximumUpperVal - minimumUpperVal);
                lowerStat.PeakToPeakVal = (float)(maximumLowerVal - minimumLowerVal);
                double tempU = 0;
                double tempL = 0;
                // A worked case: values 1, 2, 3 give mean 2, squared deviations summing to 2 and a
                // standard deviation of sqrt(2/(3−1)) = 1, with a peak-to-peak of 2.
                for (int i = start; i <= stop; i++)
                {
                    tempU = realData[i] - meanValU;
                    stdDevU = stdDevU + tempU * tempU;
                    tempL = imagData[i] - meanValL;
                    stdDevL = stdDevL + tempL * tempL;
                }

                upperStat.MeanVal = (float)meanValU;
                lowerStat.MeanVal = (float)meanValL;
                // Dividing by n−1 gives the sample deviation. With one element that would divide
                // by zero, so StdDevVal keeps its incoming value.
                if (numberOfElement != 1)
                {
                    upperStat.StdDevVal = (float)System.Math.Sqrt(stdDevU / (numberOfElement - 1));
                    lowerStat.StdDevVal = (float)System.Math.Sqrt(stdDevL / (numberOfElement - 1));
                }
            }
            catch (Exception exc)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetStatInfo of GraphtypeConversion.cs", exc);
            }
        }
        /// <summary>
        /// Calculates statistic values of either the upper or the lower converted data
        /// </summary>
        private void GetStatInfo(ref IIStatStruct stat, bool useLower, int start, int stop, bool useMem)
        {
            try
            {
                // This is the single-list form of the statistics above. It uses the same mean, n−1
                // deviation and peak-to-peak rules, applied to either the upper or the lower list.
                IFinalData theData = this.FinalData;
                if (useMem)
                {
                    theData = this.MemoryData;
                }
                // The upper list is the default, and useLower switches to the lower list. The
                // variable name does not restrict which kind of data is read.
                List<float> logMag = theData[MTEnum.FinalDataEnum.RealUpper];
                if (useLower)
                {
                    logMag = theData[MTEnum.FinalDataEnum.ImagLower];
                }
                // Min and max are seeded from data[start], so start must be a valid index.
                // Otherwise the exception is logged and stat is left unchanged.
                double max = logMag[start];
                double min = logMag[start];
                double sumDev = 0;
                double sum = 0;
                int numberOfElement = stop - start + 1;
                for (int i = start; i <= stop; i++)
                {
                    if (logMag[i] > max)
                    {
                        max = logMag[i];
                    }
                    else if (logMag[i] < min)
                    {
                        min = logMag[i];
                    }
                    sum = sum + logMag[i];
                }
                double meanVal = 0;
                meanVal = sum / numberOfElement;
                stat.PeakToPeakVal = (float)(max - min);
                double temp = 0;
                for (int i = start; i <= stop; i++)
                {
                    temp = logMag[i] - meanVal;
                    sumDev = sumDev + temp * temp;
                }

                stat.MeanVal = (float)meanVal;
                // With a single element there is no n−1 divisor, so StdDevVal stays as it was
                // passed in.
                if (numberOfElement != 1)
                {
                    stat.StdDevVal = (float)System.Math.Sqrt(sumDev / (numberOfElement - 1));
                }
            }
            catch (Exception exc)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetStatInfo of GraphtypeConversion.cs", exc);
            }
        }

        #endregion
    }
}
