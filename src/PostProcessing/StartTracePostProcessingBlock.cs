using System;
using CenterSpace.NMath.Core;
using System.Linq;
using System.Collections.Generic;
using VallaLio.Impl.ActionClass;
using System.Diagnostics;
using System.Xml.Serialization;
using ObneTec;

namespace VallaLio.Impl.PostProcessing
{
    /// <summary>
    /// First post processing block of a trace: before trace math it refreshes the memory trace when
    /// asked and restores held or raw readings into the working buffers.
    /// </summary>
    internal class StartTracePostProcessingBlock : PostProcessingControlBase
    {
        #region member variables and properties
        private MTEnum.TraceEnum traceNum;
        private IIParentTrace parentTrace;

        internal IIParentTrace ParentTrace
        {
            get { return parentTrace; }
            set { parentTrace = value; }
        }

        public MTEnum.TraceEnum TraceNum
        {
            get { return traceNum; }
            set { traceNum = value; }
        }

        #endregion
        public StartTracePostProcessingBlock(IIParentTrace parent)
            : base(parent.ActionClass)
        {
            this.parentTrace = parent;
            #region trace reference
            this.TraceNum = parent.TraceNum;
            #endregion

            this.IsATraceProcessing = true;
        }

        /// <summary>
        /// Only for first order group delay: fills InOutData over the processing range with the
        /// response data, or for S-parameters with raw or corrected data.
        /// </summary>
        private void HandleSpecialCopyingForGroupDelay()
        {
            if (ParentTrace.GroupDelayOrder == MTEnum.GroupDelayOrderTypeEnum.First &&
                ParentTrace.GraphType == MTEnum.GraphTypeEnum.Delay)
            {
                List<FloatComplex> inOutList = ParentTrace.InOutData;
                Response aTraceResponse = (Response) ParentTrace.Response;
                
                #region Special handling for Smith/Polarchart Group delay
                // special treatment when it is SMITH and POLAR, in/out display should show the model data or
                // SP , whcihever is valide.
                if ((ParentTrace.Response) is UserDefined || (ParentTrace.Response) is ExternalAnalogIn)
                {

                    lock (inOutList)
                    {
                        // The loop writes up to StopProcessIndex, so the list must hold more
                        // entries than that index; when it does not, nothing is copied and the
                        // error is logged.
                        if (inOutList.Count > StopProcessIndex)
                        {
                            // copy the rest of response from the correct SP
                            for (int i = StartProcessIndex; i <= StopProcessIndex; i++)
                            {
                                inOutList[i] = (ParentTrace.Response).DataBuffer[i];
                            }
                        }
                        else
                        {
                            //something is wrong with the program, since inOut count is less that stopIndex
                            MtELWrapper.WriteErrorToEventLog("Error, InoutData count is less than stopIndex-- Sparameter.");
                        }

                    }
                    return;
                }


                // for SMITH and POLAR chart Group delay
                bool isDelayCorrectionExisted = false;
                // With transmission calibration on, the corrected buffer is used when the
                // calibration needs the same S-parameter this trace shows.
                if (ChannelComponents.TrCalibrator.CalStatus)
                {
                    // TRCAL is on
                    // check to see if is needed to use corrected data in case of uper line is a SParameter measurement 
                    // but has been corrected.
                    ushort sParamFlags = ResponseHelper.DetermineSParamNeededInTR(ChannelComponents.TrCalibrator);

                    if (sParamFlags != 0) // check to see if hardware measured sp is needed in transmission calibration
                    {
                        ResponseTableBitField sParamBitFildNeeded = new ResponseTableBitField(sParamFlags);

                        // check to see if any similar type of data has been corrected
                        switch (aTraceResponse.ParamName)
                        {
                            case MTEnum.ResponseEnum.S11Data:
                                // The masks 0x11, 0x12, 0x21 and 0x22 match the parameter names
                                // S11, S12, S21 and S22.
                                if (sParamBitFildNeeded.AllOn(0x11))
                                {
                                    // S11Data need correction
                                    isDelayCorrectionExisted = true;
                                }
                                break;
                            case MTEnum.ResponseEnum.S12Data:
                                if (sParamBitFildNeeded.AllOn(0x12))
                                {
                                    // S12Data need correction
                                    isDelayCorrectionExisted = true;
                                }
                                break;
                            case MTEnum.ResponseEnum.S21Data:
                                if (sParamBitFildNeeded.AllOn(0x21))
                                {
                                    // S21Data need correction
                                    isDelayCorrectionExisted = true;
                                }
                                break;
                            case MTEnum.ResponseEnum.S22Data:
                                if (sParamBitFildNeeded.AllOn(0x22))
                                {
                                    // S22Data need correction
                                    isDelayCorrectionExisted = true;
                                }
                                break;
                        }
                    }
                }


                // use the temp holder, because if it is a sp response with corrected buff option, 
                // it will point to a compltately different buffer from the raw.
                List<FloatComplex> rawDataForMixAndMatch = ((SParameter)aTraceResponse).RawDataInterface.DataBuffer;
                if (isDelayCorrectionExisted)
                {
                    // the source is a corrected data
                    rawDataForMixAndMatch = ((SParameter)aTraceResponse).CorrectedDataInterface.DataBuffer;;
                }

                for (int i = StartProcessIndex; i <= StopProcessIndex; i++)
                {
                    inOutList[i] = rawDataForMixAndMatch[i];
                }
                
                
                #endregion
            }
        }

        /// <summary>
        /// Runs under the shared synchronization object so the buffers do not change while they are
        /// being restored.
        /// </summary>
        public override void PerformProcessing()
        {
            if (ProcessingParams == null)
            {
                return; // can't do any job
            }

            lock (ProcessingParams.SynchObject)
            {
                #region copy measured data before math operations.
                // The three branches choose the source of the raw memory trace; the raw memory is
                // then copied to the corrected memory in every case.
                if (parentTrace.RegenerateMemoryTrace)
                {
                    //SaveMemoryDataAsOrigTrace Case
                    if (parentTrace.TraceMathSaveWithMemoryTrace)
                    {
                        // this is important since the Trace Math could alter the data 
                        // apply this when both of Trace Memory On and Trace Math On or 
                        // the SaveMemoryDataNowAsOrigTrace.
                        ActionHelper.CopyList(parentTrace.MemoryBuffers.DataBuffs[MTEnum.TraceMemoryBuffEnum.Raw],
                                              parentTrace.TraceBuffers[MTEnum.TraceDataBuffEnum.Corrected_Memory]);

                        // reset the flags for SaveMemoryDataNowAsOrigTrace, SaveCorrectedMemoryDataNowAsOrigTrace
                        parentTrace.TraceMathSaveWithMemoryTrace = false;
                    }
                    else if (((Trace)ParentTrace).DoNotOverrideRawMemory)
                    {
                        // inorder to avoid circular traces after recall data from file or COM cutable
                        // finish the interation and reset the falg, we don't need to do anything with Raw,
                        // Raw should have been loaded from the file or by COM cutable

                        // reset the flags for SaveMemoryDataNowAsOrigTrace, SaveCorrectedMemoryDataNowAsOrigTrace
                        ((Trace)ParentTrace).DoNotOverrideRawMemory = false;
                    }
                    else
                    {
                        // reset the raw memory trace,so that it is up to date
                        if (parentTrace.MFGC != null && parentTrace.MFGC.IsOn)
                        {
                            // MFGC is on, memory buff point has been reduced to display points, we want to make sure
                            // the raw buff to be the true nmarker_scanned points
                            ActionHelper.CopyList(parentTrace.MemoryBuffers.DataBuffs[MTEnum.TraceMemoryBuffEnum.Raw],
                                                parentTrace.TraceBuffers[MTEnum.TraceDataBuffEnum.Actual]);
                        }
                        else
                        {
                            // MFGC is off, we don't need to worry about the different display point ans scanned point.
                            ActionHelper.CopyList(parentTrace.MemoryBuffers.DataBuffs[MTEnum.TraceMemoryBuffEnum.Raw],
                                            parentTrace.TraceBuffers[MTEnum.TraceDataBuffEnum.Raw_HardwareScanned]);
                        }

                    }
                    // Done after the raw memory is chosen so the corrected memory always starts
                    // from the same data.
                    parentTrace.MemoryBuffers.CopyFromTo(MTEnum.TraceMemoryBuffEnum.Raw,
                                                        MTEnum.TraceMemoryBuffEnum.Corrected);

                    // With Hold on, the held values in Raw_HardwareScanned are written back over
                    // Raw for the processing range only.
                    if (SysCtrl.ChannelCollection[ChanNum].Hold.Function == MTEnum.HoldFunctionEnum.On)
                    {
                        // do nothing to raw, startP work flow
                        // if Hold is on, we could carve P out later on the data BEFORE FGC/Math by using
                        // time stamp of HOLD and current time in Processing lock, 
                        // but for now , we just need to copy the data back when hold is on,
                        // so we don't need to lock the hole time during FGC/Math.

                        // copy data back for HOLD function, from buff P to buff M
                        parentTrace.TraceBuffers.CopyFromTo(MTEnum.TraceDataBuffEnum.Raw_HardwareScanned, MTEnum.TraceDataBuffEnum.Raw,
                            StartProcessIndex, StopProcessIndex, SysCtrl.IsSimulationMode);
                    }
                    else
                    {
                        // already hold on, but other case, we need to copy the data from raw_h to raw
                        // need to also copy the hold value back, otherwise, correct buffer will be used and
                        // we lost correction in the future measurements.
                        parentTrace.TraceBuffers.CopyFromTo(MTEnum.TraceDataBuffEnum.Raw_HardwareScanned, MTEnum.TraceDataBuffEnum.Raw);
                        // Self also gets the held data, so later corrections start from the held
                        // values and not from corrected data.
                        parentTrace.TraceBuffers.CopyFromTo(MTEnum.TraceDataBuffEnum.Raw_HardwareScanned, MTEnum.TraceDataBuffEnum.Self);
                    }
                }
                else
                {
                    // start raw buffer is ready

                    // HOLD function effect startup buffer 
                    // data buffer preparation before math.
                    //   can be improvement for being fast

                    if (SysCtrl.ChannelCollection[ChanNum].Hold.Function == MTEnum.HoldFunctionEnum.On)
                    {
                        // course cut data if the time of I is earlier than holdon time
                        if (SysCtrl.IsSimulationMode)
                        {
                            // copy data back for HOLD function, from buff P to buff M
                            parentTrace.TraceBuffers.CopyFromTo(MTEnum.TraceDataBuffEnum.Raw_HardwareScanned, 
                                MTEnum.TraceDataBuffEnum.Raw, StartProcessIndex, StopProcessIndex, SysCtrl.IsSimulationMode);
                        }
                        else
                        {
                // if Hold is on, we could carve P out later on the data BEFORE FGC/Math by using
                // time stamp of HOLD and current time in Processing lock,
                // but for now , we just need to copy the data back when hold is on,
                // so we don't need to lock the hole time during FGC/Math.

                        if (parentTrace.SpecialGrpDelayAndHold)
                        {
                            // in mix/match this is not true, since hardwareScanned is no longer exist



                            //case 1: GroupDelay Chart, mixmatch off, hold!=none
                            if (parentTrace.GraphType == MTEnum.GraphTypeEnum.Delay)
                            {
                                // only the group delay haing difference paths between data streaming and OnNewData intialization
                                // copy data back for HOLD function,from buff P to buff RS
                                HandleSpecialCopyingForGroupDelay();

                                // RS not having the hold data anymore, do it at the final stage
                                parentTrace.TraceBuffers.CopyFromTo(MTEnum.TraceDataBuffEnum.Raw, MTEnum.TraceDataBuffEnum.Raw_HardwareScanned,
                                    StartProcessIndex, StopProcessIndex, SysCtrl.IsSimulationMode);
                            }
                            else
                            {
                                // copy data back for HOLD function, from buff P to buff RS
                                parentTrace.TraceBuffers.CopyFromTo(MTEnum.TraceDataBuffEnum.Raw_HardwareScanned, MTEnum.TraceDataBuffEnum.Raw,
                                    StartProcessIndex, StopProcessIndex, SysCtrl.IsSimulationMode);
                            }


                                // The flag is cleared after one use, so this special path runs on
                                // a single pass only.
                                ParentTrace.SpecialGrpDelayAndHold = false;
                            }
                        }
                    }
                    else
                    {
                        // special case need care of , fgc and delay case
                        if(parentTrace.GraphType == MTEnum.GraphTypeEnum.Delay &&
                                ParentTrace.GroupDelayOrder == MTEnum.GroupDelayOrderTypeEnum.First)
                        {
                            // only the group delay haing difference paths between data streaming and OnNewData intialization

                            // copy data back for HOLD function,from buff P to buff RS
                            HandleSpecialCopyingForGroupDelay();
                        }
                        // hold off normal startup case for raw --> Raw_hardwareScanned
                        parentTrace.TraceBuffers.CopyFromTo(MTEnum.TraceDataBuffEnum.Raw, MTEnum.TraceDataBuffEnum.Raw_HardwareScanned,
                            StartProcessIndex, StopProcessIndex, SysCtrl.IsSimulationMode);
                    }
                }
                #endregion
            }
        }
    }
}
