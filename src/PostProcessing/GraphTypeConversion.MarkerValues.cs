/*
 * Finds where a sample list crosses a marker target value, and reads marker values from a trace's
 * final or memory data buffer. Readings are taken either at whole points or by linear
 * interpolation between neighbouring points. Public readers follow the same order: check
 * DataPointReady, clamp the marker index to DisplayDatapoints - 1 (writing it back through ref),
 * choose FinalData or MemoryData, then switch on GraphType. GraphType decides whether the real
 * list, the imaginary list or a derived conversion fills the upper and lower outputs. The
 * interpolating helpers share one bracketing rule: point ceil(index) - 1 and point ceil(index),
 * with point 0 read directly. Most entry points catch exceptions and write them to the event log
 * instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using ObneTec;
using CenterSpace.NMath.Core;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Soap;

namespace VallaLio.Impl.PostProcessing
{
    internal partial class GraphTypeConversion : PostProcessingControlBase
    {
        #region Marker Functions

        /// <summary>
        /// Looks for a falling crossing of targetMkr.TargetValue between adjacent samples of data.
        /// A hit is appended to items as a MarkerSearchItem holding both indices, both sample
        /// values and targetMkr.Transition. LastSearchType picks the search direction, and
        /// targetFound reports whether a crossing was recorded.
        /// </summary>
        private void FindTargetIndexForNegativeTransition(List<float> data, ref IMarkerSearchItemCollection items, ObneTec.IMarkerTargetVariable targetMkr, int start, int stop, ref bool targetFound)
        {
            try
            {
                bool isFound = false;
                float temptarget = 0.0f;

                temptarget = targetMkr.TargetValue;
                int markUpper = 0;
                int markLower = 0;

                switch (targetMkr.LastSearchType)
                {
                    case ObneTec.MTEnum.MarkerTargetSearchType.First:
                        // First scans forward over [start, stop), so stop must be at most
                        // data.Count - 1, because each step also reads data[i + 1].
                        for (int i = start; i < stop; i++)
                        {
                            if (!isFound)
                            {
                                // Both comparisons are inclusive, so a sample equal to the target
                                // on either side counts. Example: target -3, data 0, -1, -2, -4,
                                // start 0, stop 3 first matches at i = 2 (-2 >= -3 and -4 <= -3),
                                // giving the pair 2 and 3.
                                if ((data[i] >= temptarget) && (data[i + 1] <= temptarget))
                                {
                                    // A crossing whose earlier sample sits exactly at the start
                                    // index is not reported; the scan moves on to the next pair.
                                    if (i != start)
                                    {
                                        isFound = true;
                                        markUpper = i;
                                        markLower = i + 1;
                                        // The earlier sample, the one at or above the target, is
                                        // stored first as the upper index, and the later one as
                                        // the lower index.
                                        IMarkerSearchItem prtial = new MarkerSearchItem(markUpper, markLower, data[markUpper], data[markLower], targetMkr.Transition);
                                        items.SearchItems.Add(prtial);
                                        // Leaves the for loop after the first hit, so First
                                        // records at most one item.
                                        break;
                                    }
                                }
                            }
                        }
                        break;


                    case ObneTec.MTEnum.MarkerTargetSearchType.Last:
                        // Last scans backward from start down to stop inclusive, so start is the
                        // higher index here. Stop must be at least 1, because each step reads
                        // data[i - 1].
                        for (int i = start; i >= stop; i--)
                        {
                            if (!isFound)
                            {
                                // Mirror of the forward test: sample i - 1 must be at or above the
                                // target and sample i at or below it.
                                if ((data[i] <= temptarget) && (data[i - 1] >= temptarget))
                                {
                                    // As in the forward case, a crossing whose later sample sits
                                    // at the start index is skipped.
                                    if (i != start)
                                    {
                                        isFound = true;
                                        markLower = i;
                                        // The pair keeps the same orientation as in the forward
                                        // search: upper is the earlier index i - 1 and lower is i,
                                        // so items from either direction are laid out alike.
                                        markUpper = i - 1;
                                        IMarkerSearchItem prtial = new MarkerSearchItem(markUpper, markLower, data[markUpper], data[markLower], targetMkr.Transition);
                                        items.SearchItems.Add(prtial);
                                        break;
                                    }
                                }
                            }

                        }
                        break;

                    case ObneTec.MTEnum.MarkerTargetSearchType.All:
                        // All hands the range to the multi-target search, passing stop - start as
                        // its last argument. The isFound it writes back decides targetFound below.
                        FindMultiTargetIndexForNegativeTransition(data, ref items, targetMkr, start, stop, ref isFound, (stop - start));
                        break;
                }

                // This method writes false as well as true, so a search that finds nothing clears
                // a flag set earlier. A search type outside First, Last and All also ends here
                // with false.
                if (isFound)
                    targetFound = true;
                else
                    targetFound = false;
            }
            catch (Exception ex)
            {
                // Logged and swallowed; the assignment to targetFound above is skipped, so the
                // caller's value stays as it was.
                MtELWrapper.WriteErrorToEventLog("Error in FindTargetIndexForNegativeTransition of GraphtypeConversion.cs", ex);
            }
        }

        /// <summary>
        /// Dispatches on targetMkr.Transition to the search for that crossing direction, passing
        /// items through so hits land in the caller's collection. targetFound is only ever set to
        /// true here. A miss, or a Transition outside Both, Positive and Negative, leaves a flag
        /// that is already true still true.
        /// </summary>
        private void FindTargetIndex(List<float> data, ObneTec.IMarkerTargetVariable targetMkr, int start, int stop, ref IMarkerSearchItemCollection items, ref bool targetFound)
        {
            try
            {
                bool isFound = false;

                switch (targetMkr.Transition)
                {
                    case ObneTec.MTEnum.TransitionEnum.Both:
                        FindTargetIndexForBothTransition(data, ref items, targetMkr, start, stop, ref isFound);
                        break;

                    case ObneTec.MTEnum.TransitionEnum.Positive:
                        FindTargetIndexForPositiveTransition(data, ref items, targetMkr, start, stop, ref isFound);
                        break;

                    case ObneTec.MTEnum.TransitionEnum.Negative:
                        FindTargetIndexForNegativeTransition(data, ref items, targetMkr, start, stop, ref isFound);
                        break;
                }

                if (isFound)
                    targetFound = true;
            }
            catch (Exception ex)
            {
                // Exceptions that reach this method are logged and not rethrown; targetFound is
                // not written in that case.
                MtELWrapper.WriteErrorToEventLog("Error in FindMinMax of GraphtypeConversion.cs", ex);
            }

        }

        #endregion

        #region Interpolation

        /// <summary>
        /// Brackets index between points ceil(index) - 1 and ceil(index) and fetches both output
        /// values for each point from the admittance or impedance conversion chosen by GraphType.
        /// Both pairs are then blended with one shared fraction. Example: 4.25 blends points 4 and
        /// 5 with weight 0.25. A whole number such as 4.0 brackets points 3 and 4 with weight 1, so
        /// it returns point 4 exactly.
        /// </summary>
        private void GetInterpolatedSmithMrkrValue(float index, ObneTec.IFinalData dataBuff, ref float upperValue, ref float lowerValue, bool useMem)
        {
            double tempIndexUpper = Math.Ceiling(index);
            double tempIndexLower = tempIndexUpper - 1;
            int index_int = (int)tempIndexUpper;
            float upperValue1 = 0.0f;
            float upperValue2 = 0.0f;
            float lowerValue1 = 0.0f;
            float lowerValue2 = 0.0f;
            double tempIndex = index;
            double retUpperValue = 0;
            double retLowerValue = 0;

            // A ceiling of 0 (index in (-1, 0]) has no lower neighbour, so point 0 is converted
            // and returned without blending.
            if (index_int != 0)
            {
                switch (GraphType)
                {
                    case MTEnum.GraphTypeEnum.GAdmittance:
                        GetSmithAdmittanceMrkr((int)tempIndexLower, ref upperValue1, ref lowerValue1, dataBuff, useMem);
                        GetSmithAdmittanceMrkr((int)tempIndexUpper, ref upperValue2, ref lowerValue2, dataBuff, useMem);
                        break;

                    case MTEnum.GraphTypeEnum.GImpedance:
                        GetSmithImpedanceMrkr((int)tempIndexLower, ref upperValue1, ref lowerValue1, dataBuff, useMem);
                        GetSmithImpedanceMrkr((int)tempIndexUpper, ref upperValue2, ref lowerValue2, dataBuff, useMem);
                        break;
                    // Any other graph type leaves all four samples at 0, so both outputs come back
                    // as 0.
                    default:
                        break;
                }
                // The denominator is always 1, because tempIndexLower is tempIndexUpper - 1, so
                // diffraction is the fractional distance past the lower point.
                double diffraction = (tempIndex - tempIndexLower) / (tempIndexUpper - tempIndexLower);
                retUpperValue = (upperValue1 + (upperValue2 - upperValue1) * diffraction);
                retLowerValue = (lowerValue1 + (lowerValue2 - lowerValue1) * diffraction);
            }
            else
            {
                switch (GraphType)
                {
                    case MTEnum.GraphTypeEnum.GAdmittance:
                        GetSmithAdmittanceMrkr(0, ref upperValue1, ref lowerValue1, dataBuff, useMem);
                        break;

                    case MTEnum.GraphTypeEnum.GImpedance:
                        GetSmithImpedanceMrkr(0, ref upperValue1, ref lowerValue1, dataBuff, useMem);
                        break;
                    default:
                        break;
                }
                retUpperValue = upperValue1;
                retLowerValue = lowerValue1;
            }

            // Results are computed in double and narrowed to float only when written to the ref
            // outputs.
            upperValue = (float)retUpperValue;
            lowerValue = (float)retLowerValue;
        }

        /// <summary>
        /// Uses the same bracketing as the Smith helper but reads the buffer's real and imaginary
        /// lists directly. upperValue gets the blended real part and lowerValue the blended
        /// imaginary part, both with the same fraction.
        /// </summary>
        private void GetInterpolatedPolarMrkrValue(float index, ObneTec.IFinalData dataBuff, ref float upperValue, ref float lowerValue, bool useMem)
        {
            double tempIndexUpper = Math.Ceiling(index);
            double tempIndexLower = tempIndexUpper - 1;
            int index_int = (int)tempIndexUpper;
            float upperValue1 = 0.0f;
            float upperValue2 = 0.0f;
            float lowerValue1 = 0.0f;
            float lowerValue2 = 0.0f;
            double tempIndex = index;
            double retUpperValue = 0;
            double retLowerValue = 0;

            // Blending happens only when the ceiling is nonzero and no greater than
            // dataBuff.Count. Otherwise the point at the ceiling itself is read unblended, which
            // for a ceiling of 0 is point 0.
            if ((index_int != 0) && (index_int <= dataBuff.Count))
            {
                upperValue1 = dataBuff.RealValues[index_int - 1];
                lowerValue1 = dataBuff.ImagValue[index_int - 1];
                upperValue2 = dataBuff.RealValues[index_int];
                lowerValue2 = dataBuff.ImagValue[index_int];
                double diffraction = (tempIndex - tempIndexLower) / (tempIndexUpper - tempIndexLower);
                retUpperValue = (upperValue1 + (upperValue2 - upperValue1) * diffraction);
                retLowerValue = (lowerValue1 + (lowerValue2 - lowerValue1) * diffraction);
            }
            else
            {
                retUpperValue = dataBuff.RealValues[index_int];
                retLowerValue = dataBuff.ImagValue[index_int];
            }
            upperValue = (float)retUpperValue;
            lowerValue = (float)retLowerValue;
        }

        /// <summary>
        /// Linear interpolation over a plain float list with the ceiling bracket. Example: 10 at
        /// point 2 and 20 at point 3 with index 2.3 give ceiling 3, lower point 2, and 10 + 0.3 *
        /// (20 - 10) = 13.
        /// </summary>
        private float GetInterpolatedMrkrValue(float index, List<float> dataBuff)
        {
            float retValue = 0.0f;
            double tempIndexUpper = Math.Ceiling(index);
            double tempIndexLower = tempIndexUpper - 1;
            int index_int = (int)tempIndexUpper;
            float value1;
            float value2;
            double tempIndex = index;
            double retValFloat = 0;

            if ((index_int != 0) && (index_int <= dataBuff.Count))
            {
                value1 = dataBuff[index_int - 1];
                value2 = dataBuff[index_int];

                // Offset times slope; the result matches the blend form used by the Smith and
                // polar helpers, because the bracket width is 1.
                retValFloat = value1 + (tempIndex - tempIndexLower) * ((value2 - value1) / (tempIndexUpper - tempIndexLower));
            }
            else
            {
                retValFloat = dataBuff[index_int];
            }
            retValue = (float)retValFloat;
            return retValue;
        }

        /// <summary>
        /// Complex-sample variant: useUpper selects the real part of each sample, otherwise the
        /// imaginary part, and then the same ceiling bracket and blend apply.
        /// </summary>
        private float GetInterpolatedMrkrValue(float index, List<FloatComplex> dataBuff, bool useUpper)
        {
            float retValue = 0.0f;
            double tempIndexUpper = Math.Ceiling(index);
            double tempIndexLower = tempIndexUpper - 1;
            int index_int = (int)tempIndexUpper;
            float value1;
            float value2;
            double tempIndex = index;

            double retValFloat = 0;

            if ((index_int != 0) && (index_int <= dataBuff.Count))
            {
                if (useUpper)
                {
                    value1 = dataBuff[index_int - 1].Real;
                    value2 = dataBuff[index_int].Real;
                }
                else
                {
                    value1 = dataBuff[index_int - 1].Imag;
                    value2 = dataBuff[index_int].Imag;
                }
                // Example: imaginary parts -1 at point 6 and 3 at point 7 with index 6.5 give -1 +
                // 0.5 * 4 = 1.
                retValFloat = value1 + (tempIndex - tempIndexLower) * ((value2 - value1) / (tempIndexUpper - tempIndexLower));
            }
            else
            {
                if (useUpper)
                {
                    retValFloat = dataBuff[index_int].Real;
                }
                else
                {
                    retValFloat = dataBuff[index_int].Imag;
                }
            }

            retValue = (float)retValFloat;

            return retValue;
        }

        /// <summary>
        /// The clamp uses ceil(index), so 9.5 with 10 points becomes 9 and the upper read stays at
        /// point 9. This matches the ceil-based clamp in GetMrkrInterpolatedValue.
        /// </summary>
        private void GetInterpolatedMrkrValue(ref float index, ref float rtnVal, bool useUpper)
        {
            // With no display points, the method returns before writing rtnVal, so the caller
            // keeps what it passed in. There is no exception handler here, so a failed read
            // reaches the caller.
            if (!DataPointReady()) { return; }
            // The clamp writes through the ref, so the caller's marker index is moved too, not
            // just the local reading position.
            if ((int)Math.Ceiling(index) >= this.ActionClass.DisplayDatapoints)
            { index = (this.ActionClass.DisplayDatapoints - 1); }

            double tempIndexUpper = Math.Ceiling(index);
            double tempIndexLower = tempIndexUpper - 1;
            int index_int = (int)tempIndexUpper;

            float value1;
            float value2;
            double tempIndex = index;
            double retValFloat = 0;

            // MemoryData replaces the live FinalData only while the parent trace is viewed in
            // ActiveMemory mode.
            ObneTec.IFinalData buff = this.FinalData;
            if (ParentTrace.ViewTraceMode == ObneTec.MTEnum.ViewTraceEnum.ActiveMemory)
            {
                buff = this.MemoryData;
            }

            // A ceiling of 0 reads point 0 directly; any other ceiling blends points ceiling - 1
            // and ceiling.
            if (index_int != 0)
            {
                if (useUpper)
                {
                    value1 = buff.RealValues[index_int - 1];
                    value2 = buff.RealValues[index_int];
                }
                else
                {
                    value1 = buff.ImagValue[index_int - 1];
                    value2 = buff.ImagValue[index_int];
                }

                retValFloat = value1 + (tempIndex - tempIndexLower) * ((value2 - value1) / (tempIndexUpper - tempIndexLower));
            }
            else
            {
                if (useUpper)
                {
                    retValFloat = buff.RealValues[index_int];
                }
                else
                {
                    retValFloat = buff.ImagValue[index_int];
                }
            }

            rtnVal = (float)retValFloat;
        }

        /// <summary>
        /// Fills upperValue and lowerValue for a fractional marker position, interpolating between
        /// neighbouring points. It writes nothing when there are no display points. Otherwise it
        /// clamps the index so its ceiling stays below DisplayDatapoints, picks memory data in
        /// ActiveMemory view, and lets GraphType decide which outputs are written. An output not
        /// written by the chosen case keeps the value the caller passed in.
        /// </summary>
        public void GetMrkrInterpolatedValue(ref float index, ref float upperValue, ref float lowerValue)
        {
            if (!DataPointReady())
                return;
            try
            {
                bool useMemory = false;

                // Example: with 201 display points, index 200.4 has ceiling 201, so it is reset to
                // 200, which later brackets points 199 and 200 with weight 1 and returns point
                // 200.
                if ((int)Math.Ceiling(index) >= this.ActionClass.DisplayDatapoints)
                    index = (this.ActionClass.DisplayDatapoints - 1);

                ObneTec.IFinalData buff = this.FinalData;
                if (ParentTrace.ViewTraceMode == ObneTec.MTEnum.ViewTraceEnum.ActiveMemory)
                {
                    buff = this.MemoryData;
                    // useMemory travels with buff to the derived-value and Smith helpers so they
                    // know which data set they were given.
                    useMemory = true;
                }

                switch (GraphType)
                {
                    // Single-value types interpolate only the real list and leave lowerValue
                    // untouched.
                    case MTEnum.GraphTypeEnum.LogMag:
                    case MTEnum.GraphTypeEnum.Phase:
                    case MTEnum.GraphTypeEnum.GroupDelay:
                    case MTEnum.GraphTypeEnum.Imaginary:
                    case MTEnum.GraphTypeEnum.LinearMag:
                    case MTEnum.GraphTypeEnum.Smith:
                    case MTEnum.GraphTypeEnum.LinMagPhase:
                    case MTEnum.GraphTypeEnum.RealValue:
                    case MTEnum.GraphTypeEnum.GDelay:
                    case MTEnum.GraphTypeEnum.Off:
                    case MTEnum.GraphTypeEnum.VSWR:
                        {
                            upperValue = GetInterpolatedMrkrValue(index, buff.RealValues);
                        }
                        break;

                    // These types carry their value in the imaginary list and write only
                    // lowerValue, leaving upperValue as the caller passed it.
                    case MTEnum.GraphTypeEnum.ImagValue:
                    case MTEnum.GraphTypeEnum.Poly:
                    case MTEnum.GraphTypeEnum.GLinearMag:
                    case MTEnum.GraphTypeEnum.GLogMag:
                        {
                            lowerValue = GetInterpolatedMrkrValue(index, buff.ImagValue);
                        }
                        break;

                    // Real and imaginary lists are interpolated independently into upperValue and
                    // lowerValue.
                    case MTEnum.GraphTypeEnum.Polar:
                    case MTEnum.GraphTypeEnum.GPhase:
                    case MTEnum.GraphTypeEnum.GSwpTime:
                    case MTEnum.GraphTypeEnum.GPdRipple:
                        {
                            upperValue = GetInterpolatedMrkrValue(index, buff.RealValues);
                            lowerValue = GetInterpolatedMrkrValue(index, buff.ImagValue);
                        }
                        break;

                    // Polar magnitude and phase go through the polar helper, which blends real and
                    // imaginary parts with one shared fraction.
                    case MTEnum.GraphTypeEnum.PolarPhase:
                    case MTEnum.GraphTypeEnum.PolarMag:
                        {
                            GetInterpolatedPolarMrkrValue(index, buff, ref upperValue, ref lowerValue, useMemory);
                        }
                        break;

                    // Magnitude and phase come from separate helpers, each given the same index,
                    // buffer and memory flag.
                    case MTEnum.GraphTypeEnum.LinMag_PaPhase:
                    case MTEnum.GraphTypeEnum.Lin_LinearPhase:
                        {
                            upperValue = GetLinMagInterpolatedValue(index, buff, useMemory);
                            lowerValue = GetPhaseInterpolatedValue(index, buff, useMemory);
                        }
                        break;

                    case MTEnum.GraphTypeEnum.LogMag_PaPhase:
                    case MTEnum.GraphTypeEnum.Log_LinearPhase:
                        {
                            upperValue = GetLogMagInterpolatedValue(index, buff, useMemory);
                            lowerValue = GetPhaseInterpolatedValue(index, buff, useMemory);
                        }
                        break;

                    case MTEnum.GraphTypeEnum.RealImag:
                    case MTEnum.GraphTypeEnum.Re_ImImped:
                    case MTEnum.GraphTypeEnum.ReImped__ImImped:
                    case MTEnum.GraphTypeEnum.GReIm:
                        {
                            upperValue = GetRealInterpolatedValue(index, buff, useMemory);
                            lowerValue = GetImagInterpolatedValue(index, buff, useMemory);
                        }
                        break;

                    // The Smith helper converts both bracketing points to admittance or impedance
                    // and then blends the converted values.
                    case MTEnum.GraphTypeEnum.GAdmittance:
                    case MTEnum.GraphTypeEnum.GImpedance:
                        {
                            GetInterpolatedSmithMrkrValue(index, buff, ref upperValue, ref lowerValue, useMemory);
                        }
                        break;
                    // Any other graph type leaves both outputs unchanged.
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // An output written before the failure stays written; the other keeps the caller's
                // value.
                MtELWrapper.WriteErrorToEventLog("Error in GetMrkrInterpolatedValue of GraphtypeConversion.cs", ex);
            }
        }

        /// <summary>
        /// Returns the single interpolated value a marker shows, taken from the slot
        /// GetMrkrInterpolatedValue would fill for most types. For types that keep their value in
        /// the imaginary list, that value is returned here instead of going to a lower output.
        /// Lower values produced by the polar and Smith helpers go into a local and are dropped.
        /// </summary>
        public float GetMrkrInterpolatedValueIgnoreLower(ref float index)
        {
            float upperValue = 0.0f;
            float lowerValue = 0.0f;

            // Returns 0 when there are no display points, without clamping index.
            if (!DataPointReady())
                return upperValue;

            try
            {
                bool useMemory = false;

                if ((int)Math.Ceiling(index) >= this.ActionClass.DisplayDatapoints)
                    index = (this.ActionClass.DisplayDatapoints - 1);

                ObneTec.IFinalData buff = this.FinalData;
                if (ParentTrace.ViewTraceMode == ObneTec.MTEnum.ViewTraceEnum.ActiveMemory)
                {
                    buff = this.MemoryData;
                    useMemory = true;
                }

                switch (GraphType)
                {
                    case MTEnum.GraphTypeEnum.LogMag:
                    case MTEnum.GraphTypeEnum.Phase:
                    case MTEnum.GraphTypeEnum.GroupDelay:
                    case MTEnum.GraphTypeEnum.Imaginary:
                    case MTEnum.GraphTypeEnum.LinearMag:
                    case MTEnum.GraphTypeEnum.Smith:
                    case MTEnum.GraphTypeEnum.LinMagPhase:
                    case MTEnum.GraphTypeEnum.RealValue:
                    case MTEnum.GraphTypeEnum.GDelay:
                    case MTEnum.GraphTypeEnum.Off:
                    case MTEnum.GraphTypeEnum.VSWR:
                        {
                            upperValue = GetInterpolatedMrkrValue(index, buff.RealValues);
                        }
                        break;

                    case MTEnum.GraphTypeEnum.ImagValue:
                    case MTEnum.GraphTypeEnum.Poly:
                    case MTEnum.GraphTypeEnum.GLinearMag:
                    case MTEnum.GraphTypeEnum.GLogMag:
                        {
                            // Differs from the two-output reader: the imaginary-list value becomes
                            // the return value instead of a lower output.
                            upperValue = GetInterpolatedMrkrValue(index, buff.ImagValue);
                        }
                        break;

                    case MTEnum.GraphTypeEnum.Polar:
                    case MTEnum.GraphTypeEnum.GPhase:
                    case MTEnum.GraphTypeEnum.GSwpTime:
                    case MTEnum.GraphTypeEnum.GPdRipple:
                        {
                            // Only the real component of these two-value types is returned.
                            upperValue = GetInterpolatedMrkrValue(index, buff.RealValues);
                        }
                        break;

                    case MTEnum.GraphTypeEnum.PolarPhase:
                    case MTEnum.GraphTypeEnum.PolarMag:
                        {
                            GetInterpolatedPolarMrkrValue(index, buff, ref upperValue, ref lowerValue, useMemory);
                        }
                        break;

                    case MTEnum.GraphTypeEnum.LinMag_PaPhase:
                    case MTEnum.GraphTypeEnum.Lin_LinearPhase:
                        {
                            upperValue = GetLinMagInterpolatedValue(index, buff, useMemory);
                        }
                        break;

                    case MTEnum.GraphTypeEnum.LogMag_PaPhase:
                    case MTEnum.GraphTypeEnum.Log_LinearPhase:
                        {
                            upperValue = GetLogMagInterpolatedValue(index, buff, useMemory);
                        }
                        break;

                    case MTEnum.GraphTypeEnum.RealImag:
                    case MTEnum.GraphTypeEnum.Re_ImImped:
                    case MTEnum.GraphTypeEnum.ReImped__ImImped:
                    case MTEnum.GraphTypeEnum.GReIm:
                        {
                            upperValue = GetRealInterpolatedValue(index, buff, useMemory);
                        }
                        break;

                    case MTEnum.GraphTypeEnum.GAdmittance:
                    case MTEnum.GraphTypeEnum.GImpedance:
                        {
                            GetInterpolatedSmithMrkrValue(index, buff, ref upperValue, ref lowerValue, useMemory);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetMrkrInterpolatedValueIgnoreLower of GraphtypeConversion.cs", ex);
            }
            // Reached on success and after a logged failure alike. upperValue is still 0 if the
            // switch threw before assigning, or if the default case ran.
            return upperValue;
        }

        #endregion

        #region Marker Value conversion

        /// <summary>
        /// Whole-point counterpart of GetMrkrInterpolatedValueIgnoreLower: the index is truncated
        /// to a point and read with no blending. Readiness check, memory selection and error
        /// logging work as in the interpolated reader.
        /// </summary>
        public float GetMrkrValueIgnoreLower(ref float index)
        {
            float upperValue = 0.0f;
            float lowerValue = 0.0f;

            if (!DataPointReady())
                return upperValue;

            try
            {
                bool useMemory = false;

                // Truncation, not the ceiling, drives this clamp. With 10 points, 9.5 truncates to
                // 9 and is left as 9.5, while 10.2 truncates to 10 and becomes 9; reads then use
                // (int)index, so 9.5 reads point 9.
                if ((int)index >= this.ActionClass.DisplayDatapoints)
                    index = (this.ActionClass.DisplayDatapoints - 1);

                ObneTec.IFinalData buff = this.FinalData;
                if (ParentTrace.ViewTraceMode == ObneTec.MTEnum.ViewTraceEnum.ActiveMemory)
                {
                    buff = this.MemoryData;
                    useMemory = true;
                }

                switch (GraphType)
                {
                    case MTEnum.GraphTypeEnum.LogMag:
                    case MTEnum.GraphTypeEnum.Phase:
                    case MTEnum.GraphTypeEnum.GroupDelay:
                    case MTEnum.GraphTypeEnum.Imaginary:
                    case MTEnum.GraphTypeEnum.LinearMag:
                    case MTEnum.GraphTypeEnum.Smith:
                    case MTEnum.GraphTypeEnum.LinMagPhase:
                    case MTEnum.GraphTypeEnum.RealValue:
                    case MTEnum.GraphTypeEnum.GDelay:
                    case MTEnum.GraphTypeEnum.Off:
                    case MTEnum.GraphTypeEnum.VSWR:
                        {
                            upperValue = buff.RealValues[(int)index];
                        }
                        break;

                    case MTEnum.GraphTypeEnum.ImagValue:
                    case MTEnum.GraphTypeEnum.Poly:
                    case MTEnum.GraphTypeEnum.GLinearMag:
                    case MTEnum.GraphTypeEnum.GLogMag:
                        {
                            upperValue = buff.ImagValue[(int)index];
                        }
                        break;

                    case MTEnum.GraphTypeEnum.Polar:
                    case MTEnum.GraphTypeEnum.GPhase:
                    case MTEnum.GraphTypeEnum.GSwpTime:
                    case MTEnum.GraphTypeEnum.GPdRipple:
                    // Unlike the interpolated readers, PolarPhase and PolarMag here read the real
                    // list directly rather than going through the polar helper.
                    case MTEnum.GraphTypeEnum.PolarPhase:
                    case MTEnum.GraphTypeEnum.PolarMag:
                        {
                            upperValue = buff.RealValues[(int)index];
                        }
                        break;


                    case MTEnum.GraphTypeEnum.LinMag_PaPhase:
                    case MTEnum.GraphTypeEnum.Lin_LinearPhase:
                        {
                            upperValue = GetLinMagValue(index, buff, useMemory);
                        }
                        break;

                    case MTEnum.GraphTypeEnum.LogMag_PaPhase:
                    case MTEnum.GraphTypeEnum.Log_LinearPhase:
                        {
                            upperValue = GetLogMagValue(index, buff, useMemory);
                        }
                        break;

                    case MTEnum.GraphTypeEnum.RealImag:
                    case MTEnum.GraphTypeEnum.Re_ImImped:
                    case MTEnum.GraphTypeEnum.ReImped__ImImped:
                    case MTEnum.GraphTypeEnum.GReIm:
                        {
                            upperValue = GetRealValue(index, buff, useMemory);
                        }
                        break;

                    // The Smith conversions receive the float index as it stands after the clamp;
                    // only upperValue reaches the caller.
                    case MTEnum.GraphTypeEnum.GImpedance:
                        {
                            GetSmithImpedanceMrkr(index, ref upperValue, ref lowerValue, buff, useMemory);
                        }
                        break;
                    case MTEnum.GraphTypeEnum.GAdmittance:
                        {
                            GetSmithAdmittanceMrkr(index, ref upperValue, ref lowerValue, buff, useMemory);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetMrkrValueIgnoreLower of GraphtypeConversion.cs", ex);
            }

            return upperValue;
        }

        /// <summary>
        /// True only when the action class reports at least one display point. The public readers
        /// check this first, so their clamp to DisplayDatapoints - 1 never produces -1.
        /// </summary>
        private bool DataPointReady()
        {
            bool retValue = true;
            if (this.ActionClass.DisplayDatapoints <= 0)
                retValue = false;
            return retValue;
        }

        /// <summary>
        /// Same readiness test on an explicit count. A zero or negative count also writes an
        /// event-log entry naming funcName.
        /// </summary>
        private bool DataPointReady(int numCount, string funcName)
        {
            bool retValue = true;
            if (numCount <= 0)
            {
                retValue = false;
                MtELWrapper.WriteErrorToEventLog("Data not ready in function " + funcName);
            }
            return retValue;
        }

        /// <summary>
        /// Whole-point reader for both outputs where the caller picks memory or live data through
        /// useMemData, instead of the trace view mode. The work runs under a lock on the FinalData
        /// object, so it is serialized with other code locking that object, even when MemoryData is
        /// the buffer read.
        /// </summary>
        public void GetMrkrValue(ref float index, ref float upperValue, ref float lowerValue, bool useMemData)
        {
            try
            {
                if (!DataPointReady())
                    return;
                lock (this.FinalData)
                {
                    // The clamp runs after DataPointReady has passed, so DisplayDatapoints - 1 is
                    // at least 0 here.
                    if ((int)index >= this.ActionClass.DisplayDatapoints)
                        index = (this.ActionClass.DisplayDatapoints - 1);

                    bool useMemory = false;

                    ObneTec.IFinalData buff;
                    {
                        buff = this.FinalData;
                        if (useMemData)
                        {
                            buff = this.MemoryData;
                            useMemory = true;
                        }

                        // A second bound, against the chosen buffer's own NumPoints. If the buffer
                        // holds fewer points than DisplayDatapoints, nothing is read and both
                        // outputs keep the caller's values.
                        if (index < buff.NumPoints)
                        {
                            switch (GraphType)
                            {
                                case MTEnum.GraphTypeEnum.LogMag:
                                case MTEnum.GraphTypeEnum.Phase:
                                case MTEnum.GraphTypeEnum.GroupDelay:
                                case MTEnum.GraphTypeEnum.Imaginary:
                                case MTEnum.GraphTypeEnum.LinearMag:
                                case MTEnum.GraphTypeEnum.Smith:
                                case MTEnum.GraphTypeEnum.LinMagPhase:
                                case MTEnum.GraphTypeEnum.RealValue:
                                case MTEnum.GraphTypeEnum.GDelay:
                                case MTEnum.GraphTypeEnum.Off:
                                case MTEnum.GraphTypeEnum.VSWR:
                                    {
                                        upperValue = buff.RealValues[(int)index];
                                    }
                                    break;

                                case MTEnum.GraphTypeEnum.ImagValue:
                                case MTEnum.GraphTypeEnum.Poly:
                                case MTEnum.GraphTypeEnum.GLinearMag:
                                case MTEnum.GraphTypeEnum.GLogMag:
                                    {
                                        // Only lowerValue is written for these types; upperValue
                                        // keeps the caller's value.
                                        lowerValue = buff.ImagValue[(int)index];
                                    }
                                    break;

                                case MTEnum.GraphTypeEnum.Polar:
                                case MTEnum.GraphTypeEnum.GPhase:
                                case MTEnum.GraphTypeEnum.GSwpTime:
                                case MTEnum.GraphTypeEnum.GPdRipple:
                                case MTEnum.GraphTypeEnum.PolarPhase:
                                case MTEnum.GraphTypeEnum.PolarMag:
                                    {
                                        upperValue = buff.RealValues[(int)index];
                                        lowerValue = buff.ImagValue[(int)index];
                                    }
                                    break;


                                case MTEnum.GraphTypeEnum.LinMag_PaPhase:
                                case MTEnum.GraphTypeEnum.Lin_LinearPhase:
                                    {
                                        // Magnitude and phase are derived by helpers given the
                                        // float index, the chosen buffer and the memory flag.
                                        upperValue = GetLinMagValue(index, buff, useMemory);
                                        lowerValue = GetPhaseValue(index, buff, useMemory);
                                    }
                                    break;

                                case MTEnum.GraphTypeEnum.LogMag_PaPhase:
                                case MTEnum.GraphTypeEnum.Log_LinearPhase:
                                    {
                                        upperValue = GetLogMagValue(index, buff, useMemory);
                                        lowerValue = GetPhaseValue(index, buff, useMemory);
                                    }
                                    break;

                                case MTEnum.GraphTypeEnum.RealImag:
                                case MTEnum.GraphTypeEnum.Re_ImImped:
                                case MTEnum.GraphTypeEnum.ReImped__ImImped:
                                case MTEnum.GraphTypeEnum.GReIm:
                                    {
                                        upperValue = GetRealValue(index, buff, useMemory);
                                        lowerValue = GetImagValue(index, buff, useMemory);
                                    }
                                    break;

                                case MTEnum.GraphTypeEnum.GImpedance:
                                    {
                                        // The Smith conversions fill both outputs themselves
                                        // through ref.
                                        GetSmithImpedanceMrkr(index, ref upperValue, ref lowerValue, buff, useMemory);
                                    }
                                    break;
                                case MTEnum.GraphTypeEnum.GAdmittance:
                                    {
                                        GetSmithAdmittanceMrkr(index, ref upperValue, ref lowerValue, buff, useMemory);
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetMrkrValue of GraphtypeConversion.cs", ex);
            }

        }

        /// <summary>
        /// Same readout as the overload above, with three differences. It returns without writing
        /// while SysCtrl.InitializationPhase is set. It picks memory data from the trace view mode.
        /// It also pulls negative indices back to point 0.
        /// </summary>
        public void GetMrkrValue(ref float index, ref float upperValue, ref float lowerValue)
        {
            try
            {
                if (SysCtrl.InitializationPhase)
                    return;
                if (!DataPointReady())
                    return;
                lock (this.FinalData)
                {
                    bool useMemory = false;

                    if ((int)index >= this.ActionClass.DisplayDatapoints)
                        index = (this.ActionClass.DisplayDatapoints - 1);

                    // Truncation toward zero means -0.5 is left alone and still reads point 0
                    // through (int)index, while -1.2 truncates to -1 and is reset to 0.
                    if ((int)index < 0)
                        index = 0.0f;

                    ObneTec.IFinalData buff = this.FinalData;
                    if (ParentTrace.ViewTraceMode == ObneTec.MTEnum.ViewTraceEnum.ActiveMemory)
                    {
                        buff = this.MemoryData;
                        useMemory = true;
                    }

                    // As in the other overload, an index at or beyond the buffer's NumPoints skips
                    // the switch and leaves both outputs unchanged.
                    if (index < buff.NumPoints)
                    {
                        switch (GraphType)
                        {
                            case MTEnum.GraphTypeEnum.LogMag:
                            case MTEnum.GraphTypeEnum.Phase:
                            case MTEnum.GraphTypeEnum.GroupDelay:
                            case MTEnum.GraphTypeEnum.Imaginary:
                            case MTEnum.GraphTypeEnum.LinearMag:
                            case MTEnum.GraphTypeEnum.Smith:
                            case MTEnum.GraphTypeEnum.LinMagPhase:
                            case MTEnum.GraphTypeEnum.RealValue:
                            case MTEnum.GraphTypeEnum.GDelay:
                            case MTEnum.GraphTypeEnum.Off:
                            case MTEnum.GraphTypeEnum.VSWR:
                                {
                                    upperValue = buff.RealValues[(int)index];
                                }
                                break;

                            case MTEnum.GraphTypeEnum.ImagValue:
                            case MTEnum.GraphTypeEnum.Poly:
                            case MTEnum.GraphTypeEnum.GLinearMag:
                            case MTEnum.GraphTypeEnum.GLogMag:
                                {
                                    lowerValue = buff.ImagValue[(int)index];
                                }
                                break;

                            case MTEnum.GraphTypeEnum.Polar:
                            case MTEnum.GraphTypeEnum.GPhase:
                            case MTEnum.GraphTypeEnum.GSwpTime:
                            case MTEnum.GraphTypeEnum.GPdRipple:
                            case MTEnum.GraphTypeEnum.PolarPhase:
                            case MTEnum.GraphTypeEnum.PolarMag:
                                {
                                    upperValue = buff.RealValues[(int)index];
                                    lowerValue = buff.ImagValue[(int)index];
                                }
                                break;


                            case MTEnum.GraphTypeEnum.LinMag_PaPhase:
                            case MTEnum.GraphTypeEnum.Lin_LinearPhase:
                                {
                                    upperValue = GetLinMagValue(index, buff, useMemory);
                                    lowerValue = GetPhaseValue(index, buff, useMemory);
                                }
                                break;

                            case MTEnum.GraphTypeEnum.LogMag_PaPhase:
                            case MTEnum.GraphTypeEnum.Log_LinearPhase:
                                {
                                    upperValue = GetLogMagValue(index, buff, useMemory);
                                    lowerValue = GetPhaseValue(index, buff, useMemory);
                                }
                                break;

                            case MTEnum.GraphTypeEnum.RealImag:
                            case MTEnum.GraphTypeEnum.Re_ImImped:
                            case MTEnum.GraphTypeEnum.ReImped__ImImped:
                            case MTEnum.GraphTypeEnum.GReIm:
                                {
                                    upperValue = GetRealValue(index, buff, useMemory);
                                    lowerValue = GetImagValue(index, buff, useMemory);
                                }
                                break;

                            case MTEnum.GraphTypeEnum.GImpedance:
                                {
                                    GetSmithImpedanceMrkr(index, ref upperValue, ref lowerValue, buff, useMemory);
                                }
                                break;
                            case MTEnum.GraphTypeEnum.GAdmittance:
                                {
                                    GetSmithAdmittanceMrkr(index, ref upperValue, ref lowerValue, buff, useMemory);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception leaves the lock block first, so the FinalData lock is already
                // released when the error is logged.
                MtELWrapper.WriteErrorToEventLog("Error in GetMrkrValue of GraphtypeConversion.cs", ex);
            }

        }

        #endregion


    }
}
