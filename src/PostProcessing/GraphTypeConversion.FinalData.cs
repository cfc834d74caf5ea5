/*
 * Turns processed trace values into the final display data and inspects it. GetMinMaxIndex picks
 * the final or memory buffer by view mode, takes its upper or lower list by graph type and has
 * FindMinMaxIndex scan a start..stop range of it. SetFinalData copies caller lists into the final
 * buffer under a lock through the Assign helpers, then resets the index range and fires the
 * data-ready event. CheckIfNaNOrInfinity repairs one bad sample in place, and
 * DisplayDataErrorWarning returns false in several system states, such as simulation or recall.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ObneTec;

#endregion Using Directives

namespace VallaLio.Impl.PostProcessing
{
    internal partial class GraphTypeConversion : PostProcessingControlBase
    {

        #region enums

        /// <summary>
        /// Labels the kind of data being checked; CheckIfNaNOrInfinity puts its ToString text at
        /// the head of the warning, so GateData gives "GateData Calculation Error Occured, Check
        /// Parameters."
        /// </summary>
        internal enum DataType
        {
            Data,MemoryData,GateData
        }

        #endregion enums

        #region Methods

        /// <summary>
        /// Writes the indices of the largest and smallest values between start and stop, both
        /// inclusive, into maxIndex and minIndex, reading from whichever buffer the trace is
        /// currently showing.
        /// </summary>
        internal void GetMinMaxIndex(ref int maxIndex, ref int minIndex, int start, int stop)
        {
            try
            {
                IFinalData final = FinalData;
                // In memory view the extremes come from the stored memory trace rather than the
                // live final data.
                if (ParentTrace.ViewTraceMode == MTEnum.ViewTraceEnum.MemoryData)
                    final = this.MemoryData;

                List<float> upper = final[MTEnum.FinalDataEnum.Upper];
                List<float> lower = final[MTEnum.FinalDataEnum.Lower];

                // Only the four phase types in the lower-trace group scan the lower list; every
                // other listed type scans the upper list. A graph type not listed here leaves both
                // ref arguments exactly as the caller passed them.
                switch (GraphType)
                {
                        #region upper trace
                    case MTEnum.GraphTypeEnum.logMagLog:
                    case MTEnum.GraphTypeEnum.logMagKel:
                    case MTEnum.GraphTypeEnum.phaseRad:
                    case MTEnum.GraphTypeEnum.unwrappedPhse:
                    case MTEnum.GraphTypeEnum.unwrappedPhseDe:
                    case MTEnum.GraphTypeEnum.deUnwrapPhase:
                    case MTEnum.GraphTypeEnum.pwrInDbm:
                    case MTEnum.GraphTypeEnum.pwrInWatts:
                    case MTEnum.GraphTypeEnum.position:
                    case MTEnum.GraphTypeEnum.positionNorm:
                    case MTEnum.GraphTypeEnum.LinearMag:
                    case MTEnum.GraphTypeEnum.VSWR:
                    case MTEnum.GraphTypeEnum.Real:
                        {
                            this.FindMinMaxIndex(upper, ref maxIndex, ref minIndex, start, stop);
                        }
                        break;
                        #endregion upper trace

                        #region lower trace
                    case MTEnum.GraphTypeEnum.phaseDeg:
                    case MTEnum.GraphTypeEnum.phaseContDeg:
                    case MTEnum.GraphTypeEnum.phaseDeg_DelayComp:
                    case MTEnum.GraphTypeEnum.phaseRad_centerPhase:
                        {
                            this.FindMinMaxIndex(lower, ref maxIndex, ref minIndex, start, stop);
                        }
                        break;
                        #endregion lower trace

                        #region upper & lower
                    case MTEnum.GraphTypeEnum.mlogMaglogPhseDeg:
                    case MTEnum.GraphTypeEnum.mlogMaglogPhsePcont:
                    case MTEnum.GraphTypeEnum.phasePhase:
                    case MTEnum.GraphTypeEnum.linMagPhaseDeg:
                    case MTEnum.GraphTypeEnum.poleResidueVsOmega:
                    case MTEnum.GraphTypeEnum.transferFunc:
                        {
                            this.FindMinMaxIndex(upper, ref maxIndex, ref minIndex, start, stop);
                        }
                        break;
                        #endregion upper & lower

                        #region smith p sweep
                    case MTEnum.GraphTypeEnum.smithPlot:
                    case MTEnum.GraphTypeEnum.deEmbedSmith:
                        {
                            this.FindMinMaxIndex(upper, ref maxIndex, ref minIndex, start, stop);
                        }
                        break;
                    case MTEnum.GraphTypeEnum.polarPlot:
                    case MTEnum.GraphTypeEnum.deEmbedPolar:
                        {
                            this.FindMinMaxIndex(upper, ref maxIndex, ref minIndex, start, stop);
                        }
                        break;
                        #endregion smith p sweep

                        #region cw mode
                    case MTEnum.GraphTypeEnum.complexPlot:
                    case MTEnum.GraphTypeEnum.complexFFT:
                    case MTEnum.GraphTypeEnum.complexIFFT:
                    case MTEnum.GraphTypeEnum.phaseDegFFT:
                        {
                            this.FindMinMaxIndex(upper, ref maxIndex, ref minIndex, start, stop);
                        }
                        break;
                    case MTEnum.GraphTypeEnum.pulse:
                        {
                            this.FindMinMaxIndex(upper, ref maxIndex, ref minIndex, start, stop);
                        }
                        break;
                        #endregion cw mode

                    #region profile
                    case MTEnum.GraphTypeEnum.linMagPhaseRad:
                        {
                            this.FindMinMaxIndex(upper, ref maxIndex, ref minIndex, start, stop);
                        }
                        break;
                    #endregion profile
                }
            }
            catch(Exception ex)
            {
                // Errors are logged and swallowed, so the caller gets no exception and may see
                // indices from a scan that stopped partway.
                MtELWrapper.WriteErrorToEventLog("Error in GetMinMaxIndex of GraphtypeConversion.cs", ex);
            }   
        }

        /// <summary>
        /// Single pass that tracks the running extremes. The ref arguments are written only when a
        /// later element strictly beats the seed, so if data[start] itself is the maximum or
        /// minimum, that index keeps the value the caller passed in.
        /// </summary>
        private void FindMinMaxIndex(List<float> data, ref int max, ref int min, int start, int stop)
        {          
            try
            {
                // Both extremes start at the first element of the range, so the comparisons need
                // no sentinel values.
                double maxResult = data[start];
                double minResult = data[start];
                // Stop is inclusive. Example: data [3, 5, 1], start 0, stop 2 gives i=1 (5>3,
                // max=1) and then i=2 (1<3, min=2). An index past the list end throws and is
                // caught below.
                for (int i = start; i <= stop; i++)
                {
                    // Strict comparisons keep the earliest index on ties. The else branch is still
                    // correct because a value above the running maximum can never be below the
                    // running minimum.
                    if(data[i] > maxResult)
                    {
                        maxResult = data[i];
                        max = i;
                    }
                    else if (data[i] < minResult)
                    {
                        minResult = data[i];
                        min = i;
                    }
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in FindMinMax of GraphtypeConversion.cs",ex);
            }
        }

        /// <summary>
        /// Overwrites elements 0..numPoints-1 in place and never adds any. The source lists and
        /// both target lists must each already hold at least numPoints elements, or the indexer
        /// throws.
        /// </summary>
        private void AssignBothFinalData(List<float> upper, List<float> lower, int numPoints,IFinalData dataBuff)
        {
            for (int i = 0; i < numPoints; i++)
            {
                dataBuff[MTEnum.FinalDataEnum.Upper][i] = (float)(upper[i]);
                dataBuff[MTEnum.FinalDataEnum.Lower][i] = (float)(lower[i]);
            }
        }

        private void AssignUpperFinalData(List<float> upper, int numPoints,IFinalData dataBuff)
        {
            for (int i = 0; i < numPoints; i++)
            {
                dataBuff[MTEnum.FinalDataEnum.Upper][i] = (float)(upper[i]);
            }
        }

        private void AssignLowerFinalData(List<float> lower, int numPoints,IFinalData dataBuff)
        {
             for (int i = 0; i < numPoints; i++)
            {
                dataBuff[MTEnum.FinalDataEnum.Lower][i] = (float)(lower[i]);
            }
        }

        /// <summary>
        /// Publishes new display data. Depending on usageType it copies the upper list, the lower
        /// list or both into FinalData, sets the valid range to the full display width and fires
        /// the data-ready event.
        /// </summary>
        internal void SetFinalData(List<float> upper, List<float> lower, int numPoints, MTEnum.DataUsage usageType)
        {
            IFinalData finalDataBuff = null;
			List<float> triggerControl = null;
			// The copy, the index reset and the event all run under one lock on FinalData, so
			// listeners invoked by the event also run while the lock is held.
			lock (this.FinalData)
			{
				finalDataBuff = this.FinalData;

				// A usage value not handled here copies nothing and fires the event with a null
				// trigger list.
				switch (usageType)
				{
					case MTEnum.DataUsage.Both:
						{
							AssignBothFinalData(upper, lower, numPoints,finalDataBuff);
							triggerControl = finalDataBuff.RealValues;//choice of upper or lower does not matter as long it's not null
						}
						break;
					case MTEnum.DataUsage.LowDataOnly:
						{
							AssignLowerFinalData(lower, numPoints,finalDataBuff);
							// For lower-only data, the event receives the imaginary list that the
							// lower data fills.
							triggerControl = finalDataBuff.ImagValue; 
						}
						break;
					case MTEnum.DataUsage.UpperDataOnly:
						{
							AssignUpperFinalData(upper, numPoints,finalDataBuff);
							triggerControl = finalDataBuff.RealValues;
						}
						break;
				}

				finalDataBuff.StartIndex = 0;
				// The range always covers the configured display width, not numPoints. For
				// example, with 401 display points StopIndex becomes 400.
				finalDataBuff.StopIndex = processingParams.DisplayNumPoints - 1;

				(this.FinalData as FinalData).FireDataReadyEvent(triggerControl, 0, finalDataBuff.StopIndex);
			}
        }

        /// <summary>
        /// Returns true only when none of the listed states holds. The checks run in order and stop
        /// at the first match, so the later ones, including the cast to SystemControl, run only
        /// when the earlier ones fail.
        /// </summary>
        private bool DisplayDataErrorWarning()
        {
            bool display = true;
            if (SysCtrl.IsSimulationMode)
            {
                display = false;
            }
            else if(this.ActionClass.LocalAction.AnyOn(Impl.ActionClass.ActionBitField.Flag.RegeneratePCFromZero))
            {
                display = false;

            }
            else if (ParentTrace.Response.DrivingPort != SysCtrl.SweepingPort)
            {
                display  = false;
            }
            else if (SysCtrl.ChannelCollection[ChanNum].ChannelState == MTEnum.ChannelStateEnum.PreDataSweep)
            {
                display  = false;
            }
            else if (((SystemControl)SysCtrl).InRecallState)
            {
                display = false;
            }

            return display;
        }

        /// <summary>
        /// Checks one element. If it is NaN or infinite, the method replaces it with the element
        /// before it (0 at index 0), optionally posts a warning and returns true. The list is
        /// changed in place.
        /// </summary>
        internal bool CheckIfNaNOrInfinity(ref List<float> data, int index, GraphTypeConversion.DataType type, bool displayWarning)
        {
            bool naNOrInfinityFound = false;
            double previousValue = 0;
            if (index != 0)
            {
                // When the caller walks the list upward, the previous element has already been
                // repaired, so a run of bad values is filled with the last good value.
                previousValue = data[(index - 1)];           
            }
            double checkedValue = data[index];

            if (double.IsInfinity(checkedValue) || double.IsNaN(checkedValue))
            {
                if (displayWarning)
                {
                    ChannelComponents.InformClientOfDisplayMessage(type.ToString() + " Calculation Error Occured, Check Parameters.", MTEnum.DisplayInfoType.Warning);
                }
                // Example: data [2.5, NaN] at index 1 becomes [2.5, 2.5] and the method returns
                // true. At index 0 a NaN becomes 0.
                data[index] = (float)previousValue;               
                naNOrInfinityFound = true;
            }

            return naNOrInfinityFound;
        }

        #endregion Methods

    }
}
