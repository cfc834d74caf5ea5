/*
 * Turns complex trace samples into the float lists a display reads: real, imaginary, both, SWR,
 * impedance, and linear or log polar with an angle. Each format has up to three variants. The live
 * variant reads the trace's InOutDataAfterMFGC over StartProcessIndex..StopProcessIndex into
 * FinalData. The Memory variant reads MemoryInOutBuf from index 0 into MemoryData. The Gate
 * variant is called by the live one to fill GateData from GateRawBuf over 0..DisplayNumPoints-1.
 * Every conversion writes values first and the StartIndex/StopIndex range last, and logs and
 * swallows any exception.
 */
using System;
using System.Collections.Generic;
using VallaLio.Impl.PostProcessing;
using CenterSpace.NMath.Core;
using ObneTec;

namespace VallaLio.Impl.PostProcessing {
    internal partial class GraphTypeConversion : PostProcessingControlBase {

        /// <summary>
        /// Converts the memory buffer to impedance, keeping real and imaginary parts in
        /// dataA/dataB, or magnitude and imaginary part when the graph type is IR_Mag.
        /// </summary>
        private void PerformMemoryImpedanceConversion() {
            try {
                // Reference impedance that scales every converted point, so all points of one pass
                // share the same Z0.
                FloatComplex zo = GetAppropriateTraceImpedance();
                FloatComplex gammaDut = new FloatComplex(1, 0);
                List<float> impedanceReal = MemoryData[MTEnum.FinalDataEnum.dataA];
                List<float> impedanceImag = MemoryData[MTEnum.FinalDataEnum.dataB];
                List<FloatComplex> tOutData = MemoryInOutBuf;

                int startIndex = 0;
                // The range covers the whole memory buffer, not the live process window.
                int stopIndex = MemoryInOutBuf.Count - 1;

                // Clipping to the destination length keeps the loop from indexing past
                // impedanceReal when the memory buffer holds more points than the display list.
                if (stopIndex > impedanceReal.Count - 1) {
                    stopIndex = impedanceReal.Count - 1;
                }

                // Read once before the loop so every point in this pass is checked with the same
                // warning setting.
                bool displayDataError = DisplayDataErrorWarning();

                for (int i = startIndex; i <= stopIndex; i++) {
                    // Z = Z0·(1+Γ)/(1−Γ); for example Γ = 0.2+0j and Z0 = 50 gives 1.2/0.8·50 =
                    // 75, and Γ = 0 gives exactly Z0.
                    gammaDut = (IntMTConstants.OneComplex + tOutData[i]) / (IntMTConstants.OneComplex - tOutData[i]) * zo;
                    impedanceReal[i] = gammaDut.Real;
                    impedanceImag[i] = gammaDut.Imag;

                    // For IR_Mag, dataA is overwritten with |Z| after the real part was stored, so
                    // Z = 30+40j ends as 50 in dataA and 40 in dataB.
                    if (GraphType == MTEnum.GraphTypeEnum.IR_Mag) {
                        impedanceReal[i] = (float)Math.Sqrt(gammaDut.Real * gammaDut.Real + gammaDut.Imag * gammaDut.Imag);
                    }
                    CheckIfNaNOrInfinity(ref impedanceReal, i, DataType.MemoryData, displayDataError);
                }
                // Set only after the loop, so if an exception stops the loop the range keeps its
                // previous values while the points already written stay changed.
                MemoryData.StartIndex = startIndex;
                MemoryData.StopIndex = stopIndex;
            }
            catch (Exception ex) {
                // The exception is logged and not rethrown, so callers carry on with whatever was
                // written before the failure.
                MtELWrapper.WriteErrorToEventLog("Error in PerformMemoryImpedanceConversion of GraphtypeConversion.cs", ex);

            }
        }

        /// <summary>
        /// Converts live data to standing wave ratio in dataA and, when a time-domain gate is
        /// pending, refreshes the gate buffer in the same pass.
        /// </summary>
        private void PerformSwrConversion() {
            try {
                List<float> swrData = FinalData[MTEnum.FinalDataEnum.dataA];
                ITrace parentTraceObj = ChannelComponents.TraceCollection[(int) TraceNum];
                // The source is the parent trace's post-correction complex buffer, indexed by the
                // same positions as the destination list.
                List<FloatComplex> tOutData = parentTraceObj.InOutDataAfterMFGC;

                // Only the process window is recomputed; points outside it keep their previous SWR
                // values.
                int startIndex = StartProcessIndex;
                int stopIndex = StopProcessIndex;

                bool displayDataError = DisplayDataErrorWarning();

                for (int i = startIndex; i <= stopIndex; i++) {
                    // |Γ| is taken as the Euclidean length of the complex sample.
                    float gammaDUT = (float)Math.Sqrt(tOutData[i].Real * tOutData[i].Real + tOutData[i].Imag * tOutData[i].Imag);
                    // SWR = |(1+|Γ|)/(1−|Γ|)|: |Γ| = 0.5 gives 1.5/0.5 = 3, |Γ| = 2 gives 3/−1 =
                    // −3, which the absolute value turns into 3, and |Γ| = 1 divides by zero and
                    // goes on to the NaN/infinity check.
                    swrData[i] = NMathFunctions.FloatAbsFunction.Invoke((1 + gammaDUT)
                      / (1 - gammaDUT));
                    CheckIfNaNOrInfinity(ref swrData, i, DataType.Data, displayDataError);
                }

                // The gate is converted only when it is shown, a recalculation was requested and
                // gate samples exist; all three must hold.
                if (ParentTrace.HasGateShown && ParentTrace.CalculateTDGate
                    && parentTraceObj.GateRawBuf.Count > 0) {
                    PerformSwrGateConversion(0, (int)processingParams.DisplayNumPoints - 1, GateData, parentTraceObj.GateRawBuf);
                    // Clearing the request means later passes skip the gate until the flag is set
                    // again, so the gate is converted once per request.
                    SetCalculateTDGate(false);

                }

                // The range is stored before the event fires so listeners that read
                // StartIndex/StopIndex see this pass's window.
                FinalData.StartIndex = startIndex;
                FinalData.StopIndex = stopIndex;
                (FinalData as FinalData).FireDataReadyEvent(swrData, startIndex, stopIndex);

            }
            catch (Exception ex) {
                MtELWrapper.WriteErrorToEventLog("Error in PerformSwrConversion of GraphtypeConversion.cs", ex);

            }
        }

        /// <summary>
        /// Writes the SWR of each gate sample from start to stop into dataA of the given data set,
        /// using the same formula as the live path but without the NaN/infinity check.
        /// </summary>
        private void PerformSwrGateConversion(int start, int stop,IFinalData inputData, List<FloatComplex> rawData) {
            try { 
                List<float> swrData = inputData[MTEnum.FinalDataEnum.dataA];

                for (int i = start; i <= stop; i++) {
                    float gammaDUT = (float)Math.Sqrt(rawData[i].Real * rawData[i].Real + rawData[i].Imag * rawData[i].Imag);
                    swrData[i] = NMathFunctions.FloatAbsFunction.Invoke((1 + gammaDUT)
                        / (1 - gammaDUT));
                }
                inputData.StartIndex = start;
                inputData.StopIndex = stop;

            }
            catch (Exception ex) {
                MtELWrapper.WriteErrorToEventLog("Error in PerformSwrGateConversion of GraphtypeConversion.cs", ex);

            }

        }


        /// <summary>
        /// Converts the whole memory buffer to SWR in MemoryData.dataA with the same
        /// |(1+|Γ|)/(1−|Γ|)| formula as the live path.
        /// </summary>
        private void PerformMemorySwrConversion() {
            try { 
                List<float> swrData = MemoryData[MTEnum.FinalDataEnum.dataA];
                List<FloatComplex> tOutData = MemoryInOutBuf;

                int startIndex = 0;
                // Unlike the live path, this pass always starts at 0 and runs to the last memory
                // sample.
                int stopIndex = MemoryInOutBuf.Count - 1;

                bool displayDataError = DisplayDataErrorWarning();

                for (int i = startIndex; i <= stopIndex; i++) {
                    float gammaDUT = (float)Math.Sqrt(tOutData[i].Real * tOutData[i].Real + tOutData[i].Imag * tOutData[i].Imag);
                    swrData[i] = NMathFunctions.FloatAbsFunction.Invoke((1 + gammaDUT)
                      / (1 - gammaDUT));
                    CheckIfNaNOrInfinity(ref swrData, i, DataType.MemoryData, displayDataError);
                }

                MemoryData.StartIndex = startIndex;
                MemoryData.StopIndex = stopIndex;

            }
            catch (Exception ex) {
                MtELWrapper.WriteErrorToEventLog("Error in PerformMemorySwrConversion of GraphtypeConversion.cs", ex);

            }

        }

        /// <summary>
        /// Copies the real part of each live sample into FinalData.dataA within the process window,
        /// then refreshes the gate if requested and announces the new data.
        /// </summary>
        private void PerformRealConversion() {
            try { 
                List<float> realData = FinalData[MTEnum.FinalDataEnum.dataA];
                ITrace parentTraceObj = ChannelComponents.TraceCollection[(int) TraceNum];
                List<FloatComplex> tOutData = parentTraceObj.InOutDataAfterMFGC;

                int startIndex = StartProcessIndex;
                int stopIndex = StopProcessIndex;

                bool displayDataError = DisplayDataErrorWarning();


                for (int i = startIndex; i <= stopIndex; i++) {
                    realData[i] = tOutData[i].Real;
                    CheckIfNaNOrInfinity(ref realData, i, DataType.Data, displayDataError);
                }

                // Same three-part gate condition as the other live conversions.
                if (ParentTrace.HasGateShown && ParentTrace.CalculateTDGate
                    && parentTraceObj.GateRawBuf.Count > 0) {
                    PerformRealGateConversion(0, (int) processingParams.DisplayNumPoints - 1, GateData, parentTraceObj.GateRawBuf);
                    // Clears the gate request through the property itself, which leaves the gate
                    // for the next pass only when the flag is set again.
                    ParentTrace.CalculateTDGate = false;

                }

                FinalData.StartIndex = startIndex;
                FinalData.StopIndex = stopIndex;
                (FinalData as FinalData).FireDataReadyEvent(realData , startIndex, stopIndex);

            }
            catch (Exception ex) {
                MtELWrapper.WriteErrorToEventLog("Error in PerformRealConversion of GraphtypeConversion.cs", ex);

            }

        }

        /// <summary>
        /// Copies real parts of gate samples start..stop into dataA of the given data set, with no
        /// NaN/infinity check.
        /// </summary>
        private void PerformRealGateConversion(int start, int stop, IFinalData inputData, List<FloatComplex> rawData) {
            try { 
                List<float> realData = inputData[MTEnum.FinalDataEnum.dataA];

                for (int i = start; i <= stop; i++) {
                    realData[i] = rawData[i].Real;
                }

                inputData.StartIndex = start;
                inputData.StopIndex = stop;

            }
            catch (Exception ex) {
                MtELWrapper.WriteErrorToEventLog("Error in PerformRealGateConversion of GraphtypeConversion.cs", ex);

            }

        }



        /// <summary>
        /// Returns the real part of one raw sample for a marker. The float index is truncated, so
        /// 3.7 reads sample 3. When the index is at or past data.RealValues.Count, the result is 0.
        /// </summary>
        private float GetRealValue(float index, IFinalData data, bool useMem) {
            float returnValue = 0.0F;
            // The data set only bounds the index; the value itself comes from the trace's raw
            // buffers.
            if ((int) index < data.RealValues.Count) {
                int dataindex = (int) index;
                ITrace parentTrace = ChannelComponents.TraceCollection[(int) TraceNum];
                List<FloatComplex> tdata = parentTrace.InOutDataAfterMFGC;
                // With useMem the memory raw buffer replaces the live post-correction buffer, so
                // the same index reads stored rather than live data.
                if (useMem)
                    tdata = parentTrace.MemoryRawBuf;
                returnValue = tdata[dataindex].Real;
            }

            return returnValue;
        }

        /// <summary>
        /// Same bound check and buffer choice as GetRealValue, but the value comes from
        /// GetInterpolatedMrkrValue using the full fractional index instead of a truncated one.
        /// </summary>
        private float GetRealInterpolatedValue(float index, IFinalData data, bool useMem) {
            float returnValue = 0.0F;
            if ((int) index < data.RealValues.Count) {
                ITrace parentTrace = ChannelComponents.TraceCollection[(int) TraceNum];
                List<FloatComplex> tdata = parentTrace.InOutDataAfterMFGC;
                if (useMem)
                    tdata = parentTrace.MemoryRawBuf;
                // The true flag is the only difference from GetImagInterpolatedValue, which passes
                // false for the same buffer and index.
                returnValue = GetInterpolatedMrkrValue(index, tdata, true);
            }

            return returnValue;
        }

        /// <summary>
        /// Copies real parts of the whole memory buffer into MemoryData.dataA.
        /// </summary>
        private void PerformMemoryRealConversion() {
            try { 
                List<float> realData = MemoryData[MTEnum.FinalDataEnum.dataA];
                List<FloatComplex> tOutData = MemoryInOutBuf;

                int startIndex = 0;
                int stopIndex = MemoryInOutBuf.Count - 1;
                // Clipping to realData's length keeps the loop inside the destination when the
                // memory buffer is longer.
                if (stopIndex > realData.Count - 1) {
                    stopIndex = realData.Count - 1;
                }

                bool displayDataError = DisplayDataErrorWarning();

                for (int i = startIndex; i <= stopIndex; i++) {
                    realData[i] = tOutData[i].Real;
                    CheckIfNaNOrInfinity(ref realData, i, DataType.MemoryData, displayDataError);
                }

                MemoryData.StartIndex = startIndex;
                MemoryData.StopIndex = stopIndex;
            }
            catch (Exception ex) {
                MtELWrapper.WriteErrorToEventLog("Error in PerformMemoryRealConversion of GraphtypeConversion.cs", ex);

            }

        }


        /// <summary>
        /// Writes the imaginary parts to the upper slot (dataA), where the single-part formats keep
        /// their values.
        /// </summary>
        private void PerformImagConversion() {
            try { 
                // The live imaginary parts overwrite dataA over the process window, the same slot
                // the real and SWR formats use.
                List<float> imagData = FinalData[MTEnum.FinalDataEnum.dataA];
                ITrace parentTraceObj = ChannelComponents.TraceCollection[(int) TraceNum];
                List<FloatComplex> tOutData = parentTraceObj.InOutDataAfterMFGC;

                int startIndex = StartProcessIndex;
                int stopIndex = StopProcessIndex;

                bool displayDataError = DisplayDataErrorWarning();

                for (int i = startIndex; i <= stopIndex; i++) {
                    imagData[i] = tOutData[i].Imag;
                    CheckIfNaNOrInfinity(ref imagData, i, DataType.Data, displayDataError);
                }

                if (ParentTrace.HasGateShown && ParentTrace.CalculateTDGate
                    && parentTraceObj.GateRawBuf.Count > 0) {
                    PerformImagGateConversion(0, (int) processingParams.DisplayNumPoints - 1, GateData, parentTraceObj.GateRawBuf);
                    // Clears the gate request so the gate is converted once per request.
                    SetCalculateTDGate(false);

                }

                FinalData.StartIndex = startIndex;
                FinalData.StopIndex = stopIndex;
                (FinalData as FinalData).FireDataReadyEvent(imagData, startIndex, stopIndex);

            }
            catch (Exception ex) {
                MtELWrapper.WriteErrorToEventLog("Error in PerformImagConversion of GraphtypeConversion.cs", ex);

            }

        }

        /// <summary>
        /// Copies imaginary parts of gate samples start..stop into dataA of the given data set,
        /// with no NaN/infinity check.
        /// </summary>
        private void PerformImagGateConversion(int start, int stop, IFinalData inputData, List<FloatComplex> rawData) {
            try { 
                List<float> imagData = inputData[MTEnum.FinalDataEnum.dataA];

                for (int i = start; i <= stop; i++) {
                    imagData[i] = rawData[i].Imag;
                }
                inputData.StartIndex = start;
                inputData.StopIndex = stop;

            }
            catch (Exception ex) {
                MtELWrapper.WriteErrorToEventLog("Error in PerformImagGateConversion of GraphtypeConversion.cs", ex);

            }


        }

        /// <summary>
        /// Marker read of the imaginary part: truncates the index, bounds it by
        /// data.ImagValue.Count and returns 0 when out of range.
        /// </summary>
        private float GetImagValue(float index, IFinalData data, bool useMem) {
            float returnValue = 0.0F;
            if ((int) index < data.ImagValue.Count) {
                int dataindex = (int) index;
                ITrace parentTrace = ChannelComponents.TraceCollection[(int) TraceNum];
                List<FloatComplex> tdata = parentTrace.InOutDataAfterMFGC;
                if (useMem)
                    tdata = parentTrace.MemoryRawBuf;
                returnValue = tdata[dataindex].Imag;
            }

            return returnValue;
        }

        /// <summary>
        /// Interpolated counterpart of GetImagValue. It keeps the fractional index and passes false
        /// to GetInterpolatedMrkrValue, where the real version passes true.
        /// </summary>
        private float GetImagInterpolatedValue(float index, IFinalData data, bool useMem) {
            float returnValue = 0.0F;
            if ((int) index < data.ImagValue.Count) {
                ITrace parentTrace = ChannelComponents.TraceCollection[(int) TraceNum];
                List<FloatComplex> tdata = parentTrace.InOutDataAfterMFGC;
                if (useMem)
                    tdata = parentTrace.MemoryRawBuf;
                returnValue = GetInterpolatedMrkrValue(index, tdata, false);
            }

            return returnValue;
        }

        /// <summary>
        /// Copies imaginary parts of the whole memory buffer into MemoryData.dataA, clipped to the
        /// destination length.
        /// </summary>
        private void PerformMemoryImagConversion() {
            try { 
                List<float> imagData = MemoryData[MTEnum.FinalDataEnum.dataA];
                List<FloatComplex> tOutData = MemoryInOutBuf;

                int startIndex = 0;
                int stopIndex = MemoryInOutBuf.Count - 1;
                if (stopIndex > imagData.Count - 1) {
                    stopIndex = imagData.Count - 1;
                }

                bool displayDataError = DisplayDataErrorWarning();

                for (int i = startIndex; i <= stopIndex; i++) {
                    imagData[i] = tOutData[i].Imag;
                    CheckIfNaNOrInfinity(ref imagData, i, DataType.MemoryData, displayDataError);
                }

                MemoryData.StartIndex = startIndex;
                MemoryData.StopIndex = stopIndex;
            }
            catch (Exception ex) {
                MtELWrapper.WriteErrorToEventLog("Error in PerformMemoryImagConversion of GraphtypeConversion.cs", ex);

            }

        }

        /// <summary>
        /// Writes real parts to dataA and imaginary parts to dataB over the process window, then
        /// refreshes the gate if requested; no data-ready event is raised in this method.
        /// </summary>
        private void PerformRealAndImagConversion() {
            try { 
                List<float> realData = FinalData[MTEnum.FinalDataEnum.dataA];
                List<float> imagData = FinalData[MTEnum.FinalDataEnum.dataB];
                ITrace parentTraceObj = ChannelComponents.TraceCollection[(int) TraceNum];
                List<FloatComplex> tOutData = parentTraceObj.InOutDataAfterMFGC;

                int startIndex = StartProcessIndex;
                int stopIndex = StopProcessIndex;

                bool displayDataError = DisplayDataErrorWarning();

                for (int i = startIndex; i <= stopIndex; i++) {
                    realData[i] = tOutData[i].Real;
                    imagData[i] = tOutData[i].Imag;
                    // Each list is checked on its own, so a non-finite real part and a finite
                    // imaginary part at the same index are handled separately.
                    CheckIfNaNOrInfinity(ref realData, i, DataType.Data, displayDataError);
                    CheckIfNaNOrInfinity(ref imagData, i, DataType.Data, displayDataError);
                }
                if (ParentTrace.HasGateShown && ParentTrace.CalculateTDGate
                    && parentTraceObj.GateRawBuf.Count > 0) {
                    PerformRealAndImagGateConversion(0, (int) processingParams.DisplayNumPoints - 1, GateData, parentTraceObj.GateRawBuf);
                    SetCalculateTDGate(false);

                }

                FinalData.StartIndex = startIndex;
                FinalData.StopIndex = stopIndex;

            }
            catch (Exception ex) {
                MtELWrapper.WriteErrorToEventLog("Error in PerformRealAndImagConversion of GraphtypeConversion.cs", ex);

            }

        }

        /// <summary>
        /// Copies real and imaginary parts of gate samples start..stop into dataA and dataB of the
        /// given data set.
        /// </summary>
        private void PerformRealAndImagGateConversion(int start, int stop,IFinalData inputData, List<FloatComplex> rawData) {
            try { 
                List<float> realData = inputData[MTEnum.FinalDataEnum.dataA];
                List<float> imagData = inputData[MTEnum.FinalDataEnum.dataB];

                for (int i = start; i <= stop; i++) {
                    realData[i] = rawData[i].Real;
                    imagData[i] = rawData[i].Imag;
                }
                inputData.StartIndex = start;
                inputData.StopIndex = stop;

            }
            catch (Exception ex) {
                MtELWrapper.WriteErrorToEventLog("Error in PerformRealAndImagGateConversion of GraphtypeConversion.cs", ex);

            }

        }

        /// <summary>
        /// Memory version of the real-and-imaginary split. The loop end is clipped to realData's
        /// length only, so dataB must be at least as long as dataA.
        /// </summary>
        private void PerformMemoryRealAndImagConversion() {
            try { 
                List<float> realData = MemoryData[MTEnum.FinalDataEnum.dataA];
                List<float> imagData = MemoryData[MTEnum.FinalDataEnum.dataB];
                List<FloatComplex> tOutData = MemoryInOutBuf;

                int startIndex = 0;
                int stopIndex = MemoryInOutBuf.Count - 1;
                if (stopIndex > realData.Count - 1) {
                    stopIndex = realData.Count - 1;
                }

                bool displayDataError = DisplayDataErrorWarning();

                for (int i = startIndex; i <= stopIndex; i++) {
                    realData[i] = tOutData[i].Real;
                    imagData[i] = tOutData[i].Imag;
                    CheckIfNaNOrInfinity(ref realData, i, DataType.MemoryData, displayDataError);
                    CheckIfNaNOrInfinity(ref imagData, i, DataType.MemoryData, displayDataError);
                }

                MemoryData.StartIndex = startIndex;
                MemoryData.StopIndex = stopIndex;
            }
            catch (Exception ex) {
                MtELWrapper.WriteErrorToEventLog("Error in PerformMemoryRealAndImagConversion of GraphtypeConversion.cs", ex);

            }

        }

        /// <summary>
        /// Converts live data to polar form: linear magnitude in dataA and an angle in dataB. The
        /// angle is either the sample's phase in degrees or a value spread evenly across the sweep,
        /// as the channel's polar chart mode selects.
        /// </summary>
        private void PerformLinPolarConversion() {
            try { 
                List<float> chanData = FinalData[MTEnum.FinalDataEnum.dataA];
                List<float> angleData = FinalData[MTEnum.FinalDataEnum.dataB];
                ITrace parentTraceObj = ChannelComponents.TraceCollection[(int) TraceNum];
                List<FloatComplex> tOutData = parentTraceObj.InOutDataAfterMFGC;

                int startIndex = StartProcessIndex;
                int stopIndex = StopProcessIndex;

                // The polar setup belongs to the channel, so every trace of a channel shares the
                // same chart mode and angle span.
                IPolarSetup polarSetup = SysCtrl.ChannelCollection[ChanNum].PolarSetup;
                MTEnum.PolarChartMode chartType = polarSetup.ChartType;
                double startAngle = polarSetup.StartAngle;
                double stopAngle = polarSetup.StopAngle;
                // stepAngle is the whole span from start to stop angle, not a per-point step; the
                // division by the point count happens per sample below.
                double stepAngle = stopAngle - startAngle;


                bool displayDataError = DisplayDataErrorWarning();

                for (int i = startIndex; i <= stopIndex; i++) {
                    // Magnitude is √(re²+im²); for 3+4j this is 5.
                    chanData[i] = (float)Math.Sqrt(tOutData[i].Real * tOutData[i].Real + tOutData[i].Imag * tOutData[i].Imag);
                    if (chartType == MTEnum.PolarChartMode.Polar_Deg) {
                        // 57.29578 converts radians to degrees: Atan2(1, −1) = 3π/4 rad, which
                        // becomes 135°. Atan2 keeps the result in −180..180 before the offset
                        // adjustment.
                        angleData[i] = 57.29578F * NMathFunctions.Atan2(tOutData[i].Imag, tOutData[i].Real);
                        // The wrap uses the class fields phaseOffset, lowerBound and upperBound
                        // rather than locals, so it depends on their values at the time of the
                        // call. A positive offset lifts angles below lowerBound by 360°, and a
                        // negative one lowers angles above upperBound.
                        if (phaseOffset > 0 && angleData[i] < lowerBound) {
                            angleData[i] += 360F;
                        }
                        else if (phaseOffset < 0 && angleData[i] > upperBound) {
                            angleData[i] -= 360F;
                        }
                    }
                    else {
                        // In the other chart modes the angle ignores the sample and places point i
                        // evenly across the span. With start 0, stop 360 and 201 display points, i
                        // = 100 gives 0 + 360·100/200 = 180.
                        int startPoint = 0;
                        int endPoint = ProcessingParams.DisplayNumPoints - 1;
                        // stepAngle is a double, so the division by the integer endPoint is
                        // floating point and does not truncate.
                        angleData[i] = (float)(startAngle + stepAngle * (i - startPoint) / endPoint);
                    }
                    CheckIfNaNOrInfinity(ref chanData, i, DataType.Data, displayDataError);
                    CheckIfNaNOrInfinity(ref angleData, i, DataType.Data, displayDataError);
                }
                // Same gate condition as the other live conversions; the gate gets the same polar
                // treatment through the Gate variant.
                if (ParentTrace.HasGateShown && ParentTrace.CalculateTDGate
                    && parentTraceObj.GateRawBuf.Count > 0) {
                    PerformLinPolarGateConversion(0, (int) processingParams.DisplayNumPoints - 1, GateData, parentTraceObj.GateRawBuf);
                    SetCalculateTDGate(false);

                }


                FinalData.StartIndex = startIndex;
                FinalData.StopIndex = stopIndex;

            }
            catch (Exception ex) {
                MtELWrapper.WriteErrorToEventLog("Error in PerformLinPolarConversion of GraphtypeConversion.cs", ex);

            }
        }

        /// <summary>
        /// Polar conversion of gate samples start..stop into dataA/dataB of the given data set. It
        /// reads the same channel polar setup and offset fields as the live path and skips the
        /// NaN/infinity check.
        /// </summary>
        private void PerformLinPolarGateConversion(int start, int stop, IFinalData inputData, List<FloatComplex> rawData) {
            try {
                List<float> chanData = inputData[MTEnum.FinalDataEnum.dataA];
                List<float> angleData = inputData[MTEnum.FinalDataEnum.dataB];

                IPolarSetup polarSetup = SysCtrl.ChannelCollection[ChanNum].PolarSetup;
                MTEnum.PolarChartMode chartType = polarSetup.ChartType;
                double startAngle = polarSetup.StartAngle;
                double stopAngle = polarSetup.StopAngle;
                double stepAngle = stopAngle - startAngle;

                for (int i = start; i <= stop; i++) {
                    chanData[i] = (float)Math.Sqrt(rawData[i].Real * rawData[i].Real + rawData[i].Imag * rawData[i].Imag);
                    if (chartType == MTEnum.PolarChartMode.Polar_Deg) {
                        angleData[i] = 57.29578F * NMathFunctions.Atan2(rawData[i].Imag, rawData[i].Real);
                        if (phaseOffset > 0 && angleData[i] < lowerBound) {
                            angleData[i] += 360F;
                        }
                        else if (phaseOffset < 0 && angleData[i] > upperBound) {
                            angleData[i] -= 360F;
                        }
                    }
                    else {
                        int startPoint = 0;
                        int endPoint = ProcessingParams.DisplayNumPoints - 1;
                        angleData[i] = (float)(startAngle + stepAngle * (i - startPoint) / endPoint);
                    }
                }
                inputData.StartIndex = start;
                inputData.StopIndex = stop;

            }
            catch (Exception ex) {
                MtELWrapper.WriteErrorToEventLog("Error in PerformLinPolarGateConversion of GraphtypeConversion.cs", ex);

            }

        }

        /// <summary>
        /// Polar conversion of the whole memory buffer into MemoryData. It uses its own phase
        /// bounds computed from the trace's current phase offset instead of the class fields the
        /// live path reads.
        /// </summary>
        private void PerformMemoryLinPolarConversion() {
            try { 
                List<float> chanData = MemoryData[MTEnum.FinalDataEnum.dataA];
                List<float> angleData = MemoryData[MTEnum.FinalDataEnum.dataB];
                ITrace parentTraceObj = ChannelComponents.TraceCollection[(int) TraceNum];
                List<FloatComplex> tOutData = MemoryInOutBuf;

                int startIndex = 0;
                int stopIndex = MemoryInOutBuf.Count - 1;
                if (stopIndex > chanData.Count - 1) {
                    stopIndex = chanData.Count - 1;
                }

                // The bounds form a 360° window centred on the offset. With an offset of 30°, the
                // lower bound is −150 and the upper is 210, so −170° becomes 190°.
                float phaseOffset = ParentTrace.Scaling.PhaseOffset;
                float threeSixtyOfsset = phaseOffset + 180.0F;
                float negThreeSixtyOfsset = phaseOffset - 180.0F;

                IPolarSetup polarSetup = SysCtrl.ChannelCollection[ChanNum].PolarSetup;
                MTEnum.PolarChartMode chartType = polarSetup.ChartType;
                double startAngle = polarSetup.StartAngle;
                double stopAngle = polarSetup.StopAngle;
                double stepAngle = stopAngle - startAngle;

                bool displayDataError = DisplayDataErrorWarning();

                for (int i = startIndex; i <= stopIndex; i++) {
                    chanData[i] = (float)Math.Sqrt(tOutData[i].Real * tOutData[i].Real + tOutData[i].Imag * tOutData[i].Imag);
                    if (chartType == MTEnum.PolarChartMode.Polar_Deg) {
                        angleData[i] = 57.29578F * NMathFunctions.Atan2(tOutData[i].Imag, tOutData[i].Real);
                        // Only angles outside the window on the side the offset moved toward are
                        // shifted; a zero offset leaves every angle as Atan2 returned it.
                        if (phaseOffset > 0 && angleData[i] < negThreeSixtyOfsset) {
                            angleData[i] += 360F;
                        }
                        else if (phaseOffset < 0 && angleData[i] > threeSixtyOfsset) {
                            angleData[i] -= 360F;
                        }
                    }
                    else {
                        int startPoint = 0;
                        int endPoint = ProcessingParams.DisplayNumPoints - 1;
                        angleData[i] = (float)(startAngle + stepAngle * (i - startPoint) / endPoint);
                    }
                    CheckIfNaNOrInfinity(ref chanData, i, DataType.MemoryData, displayDataError);
                    CheckIfNaNOrInfinity(ref angleData, i, DataType.MemoryData, displayDataError);

                }

                MemoryData.StartIndex = startIndex;
                MemoryData.StopIndex = stopIndex;

            }
            catch (Exception ex) {
                MtELWrapper.WriteErrorToEventLog("Error in PerformMemoryLinPolarConversion of GraphtypeConversion.cs", ex);

            }

        }

        /// <summary>
        /// Same as the linear polar conversion, but the magnitude in dataA is in decibels.
        /// </summary>
        private void PerformLogPolarConversion() {
            try { 
                List<float> chanData = FinalData[MTEnum.FinalDataEnum.dataA];
                List<float> angleData = FinalData[MTEnum.FinalDataEnum.dataB];
                ITrace parentTraceObj = ChannelComponents.TraceCollection[(int) TraceNum];
                List<FloatComplex> tOutData = parentTraceObj.InOutDataAfterMFGC;

                int startIndex = StartProcessIndex;
                int stopIndex = StopProcessIndex;

                IPolarSetup polarSetup = SysCtrl.ChannelCollection[ChanNum].PolarSetup;
                MTEnum.PolarChartMode chartType = polarSetup.ChartType;
                double startAngle = polarSetup.StartAngle;
                double stopAngle = polarSetup.StopAngle;
                double stepAngle = stopAngle - startAngle;

                bool displayDataError = DisplayDataErrorWarning();

                for (int i = startIndex; i <= stopIndex; i++) {
                    // 10·log10(re²+im²) equals 20·log10|Γ| without taking a square root; |Γ| = 0.1
                    // gives 10·log10(0.01) = −20.
                    chanData[i] = 10.0F * NMathFunctions.Log10(tOutData[i].Real * tOutData[i].Real + tOutData[i].Imag * tOutData[i].Imag);
                    if (chartType == MTEnum.PolarChartMode.Polar_Deg) {
                        angleData[i] = 57.29578F * NMathFunctions.Atan2(tOutData[i].Imag, tOutData[i].Real);
                        if (phaseOffset > 0 && angleData[i] < lowerBound) {
                            angleData[i] += 360F;
                        }
                        else if (phaseOffset < 0 && angleData[i] > upperBound) {
                            angleData[i] -= 360F;
                        }
                    }
                    else {
                        int startPoint = 0;
                        int endPoint = ProcessingParams.DisplayNumPoints - 1;
                        angleData[i] = (float)(startAngle + stepAngle * (i - startPoint) / endPoint);
                    }
                    CheckIfNaNOrInfinity(ref chanData, i, DataType.Data, displayDataError);
                    CheckIfNaNOrInfinity(ref angleData, i, DataType.Data, displayDataError);
                }
                if (ParentTrace.HasGateShown && ParentTrace.CalculateTDGate
                    && parentTraceObj.GateRawBuf.Count > 0) {
                    PerformLogPolarGateConversion(0, (int) processingParams.DisplayNumPoints - 1, GateData, parentTraceObj.GateRawBuf);
                    SetCalculateTDGate(false);

                }


                FinalData.StartIndex = startIndex;
                FinalData.StopIndex = stopIndex;

            }
            catch (Exception ex) {
                MtELWrapper.WriteErrorToEventLog("Error in PerformLogPolarConversion of GraphtypeConversion.cs", ex);

            }

        }

        /// <summary>
        /// Decibel-polar conversion of gate samples start..stop into the given data set, with the
        /// same angle rules as PerformLogPolarConversion and no NaN/infinity check.
        /// </summary>
        private void PerformLogPolarGateConversion(int start, int stop, IFinalData inputData, List<FloatComplex> rawData) {
            try { 
                List<float> chanData = inputData[MTEnum.FinalDataEnum.dataA];
                List<float> angleData = inputData[MTEnum.FinalDataEnum.dataB];

                IPolarSetup polarSetup = SysCtrl.ChannelCollection[ChanNum].PolarSetup;
                MTEnum.PolarChartMode chartType = polarSetup.ChartType;
                double startAngle = polarSetup.StartAngle;
                double stopAngle = polarSetup.StopAngle;
                double stepAngle = stopAngle - startAngle;


                for (int i = start; i <= stop; i++) {
                    chanData[i] = 10.0F * NMathFunctions.Log10(rawData[i].Real * rawData[i].Real + rawData[i].Imag * rawData[i].Imag);
                    if (chartType == MTEnum.PolarChartMode.Polar_Deg) {
                        angleData[i] = 57.29578F * NMathFunctions.Atan2(rawData[i].Imag, rawData[i].Real);
                        if (phaseOffset > 0 && angleData[i] < lowerBound) {
                            angleData[i] += 360F;
                        }
                        else if (phaseOffset < 0 && angleData[i] > upperBound) {
                            angleData[i] -= 360F;
                        }
                    }
                    else {
                        int startPoint = 0;
                        int endPoint = ProcessingParams.DisplayNumPoints - 1;
                        angleData[i] = (float)(startAngle + stepAngle * (i - startPoint) / endPoint);
                    }
                }
                inputData.StartIndex = start;
                inputData.StopIndex = stop;

            }
            catch (Exception ex) {
                MtELWrapper.WriteErrorToEventLog("Error in PerformLogPolarGateConversion of GraphtypeConversion.cs", ex);

            }

        }

	}
}
