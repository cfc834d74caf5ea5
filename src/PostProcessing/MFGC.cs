/*
 * Runs the gain compression stage of a trace's post-processing chain and formats its results for
 * display and text export. When the trace's MFGC is on and the channel runs a power sweep,
 * PerformProcessing picks one frequency point per pass (processIndex) and, at the end of a sweep,
 * runs the GainCompression search on the chosen S-parameter table. It stores the result in
 * MFGCBuffer and the trace's InOutDataAfterMFGC buffer, and records points whose search came back
 * NaN in CPNotFound. Otherwise it copies the raw InOutData range into InOutDataAfterMFGC
 * unchanged. Each pass calls ValidateStartStopProcessIndex and then ConfigDataBuffsIfNeeded before
 * any buffer is indexed. The string and file methods read the trace's final data and overlay "Not
 * Found" wherever CPNotFound is set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.IO;
using CenterSpace.NMath.Core;

using ObneTec;
using ObneTec.Utilities;
using ObneTec.PostProcessing;
using ObneTec.MTEnum;

namespace VallaLio.Impl.PostProcessing
{
    /// <summary>
    /// This class is the implementation of the Mask Frequency Gain Compression class.
    /// </summary>
    [Serializable]
    internal class MFGC : PostProcessingControlBase, IMFGC, ISerializable
    {
        // Members variables
        private IIParentTrace parentTrace;
        /// <summary>
        /// savedGraphType through savedDrivingPort hold what DefaultTraceGraphResponse captured so
        /// that RestoreTraceGraphResponse can put it back. Until a save happens, these initial
        /// values are only defaults and are never applied, because the isGraphTypeSaved and
        /// isResponseTypeSaved flags stay false.
        /// </summary>
        GraphTypeEnum savedGraphType = GraphTypeEnum.MFGC;
        ParamDefEnum savedDenom = ParamDefEnum.S11;
        ParamDefEnum savedNum = ParamDefEnum.S21;
        /// <summary>
        /// One complex result per display point, written at processIndex when a compression point
        /// search finishes. New entries start as 1+0i because resizeDataBuff pads with that value.
        /// </summary>
        List<FloatComplex> mfgcBuffer;
        int displayStart;
        int displayStop;
        /// <summary>
        /// processIndex is the point of the power sweep handled in the current pass.
        /// lastProcessIndex remembers the index chosen on the last pass whose data was ready, so
        /// passes without ready data reuse that same slot.
        /// </summary>
        int processIndex;
        int lastProcessIndex;
        /// <summary>
        /// Backs IsOn. GCProcessNeeded tests parentTrace.MFGC.IsOn rather than this field, so the
        /// two decide different things if they ever point at different objects.
        /// </summary>
        bool mfgcIsOn;
        /// <summary>
        /// PerformProcessing clears this at the start of every pass, and only
        /// CheckIfEndOfPowerSweep sets it again.
        /// </summary>
        bool dataReady;
        bool isGraphTypeSaved = false;
        bool isResponseTypeSaved = false;
        ResponseEnum savedResponseType = ResponseEnum.Null;
        ResponseEnum measParam = ResponseEnum.PH;
        PortNumberEnum savedDrivingPort = PortNumberEnum.port1;
        /// <summary>
        /// Holds one flag per MFGCBuffer entry and is true where the search returned NaN.
        /// ConfigDataBuffsIfNeeded keeps its length equal to MFGCBuffer, and checkForCPNotFound
        /// uses it to replace display strings.
        /// </summary>
        List<bool> CPNotFound = new List<bool>();

        // Constructor
        public MFGC(ActionClass.IIActionClass action,IIParentTrace parentTrace) : base(action)
        {
            this.parentTrace = parentTrace;
            // Starts empty; ConfigDataBuffsIfNeeded sizes it before PerformProcessing indexes into
            // it.
            mfgcBuffer = new List<FloatComplex>();
            IsATraceProcessing = true;
        }

        // Accessors
        internal IIParentTrace Parent
        {
            get { return parentTrace; }
            set { parentTrace = value; }
        }
        public List<FloatComplex> RawData
        {
            // Returns the trace's own InOutData list rather than a copy of it, so
            // PerformProcessing's lock(RawData) locks that same list instance.
            get { return parentTrace.InOutData; }
        }

        /// <summary>
        /// Backing delegate for the MeasurementParamChangeEvent accessors; it stays null until a
        /// handler is added, which is why the setter checks for null before invoking it.
        /// </summary>
        private EventHandler<ThreeParamEventArgs<ResponseEnum>> measurementParamChangeEvent;

        internal IGainCompression GainCompression 
        { 
            // Reads the gain compression object of the collection's active trace, not of
            // parentTrace. PerformProcessing calls parentTrace.GainCompression instead.
            get { return TraceCollection.ActiveTrace.GainCompression; } 
        } 
        /// <summary>
        /// Allow self to be notified when this response parameter change
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<ResponseEnum>> MeasurementParamChangeEvent
        {
            add
            {
                measurementParamChangeEvent += value;
            }
            remove
            {
                measurementParamChangeEvent -= value;
            }

        }
        /// <summary>
        /// Frequency Index where the display will start
        /// </summary>
        public int DisplayStart
        {
            get { return displayStart; }
            // Only ValidateStartStopProcessIndex writes this inside the class, and it rewrites it
            // on every processing pass.
            internal set { displayStart = value; }
        }
        /// <summary>
        /// Frequency Index where the display will stop
        /// </summary>
        public int DisplayStop
        {
            get { return displayStop; }
            internal set { displayStop = value; }
        }
        /// <summary>
        /// True means enable processing
        /// </summary>
        public override bool IsOn
        {
            // The setter only stores the flag. Buffer sizes follow on the next
            // ConfigDataBuffsIfNeeded call, from PerformProcessing or
            // InformMFGCDisplayPointsChange.
            get { return mfgcIsOn; }
            set
            {
                mfgcIsOn = value;
            }
        }
        /// <summary>
        /// Number of frequency response to be evaluated.
        /// </summary>
        public int DisplayNumPoints
        {
            // Comes from the parent trace; ConfigDataBuffsIfNeeded sizes both result buffers to
            // this count while IsOn is true.
            get { return parentTrace.DisplayNumPoints; }
        }
        /// <summary>
        /// Indicates when the sweep is complete and the evaluation should commence
        /// </summary>
        public bool DataReady
        {
            get { return dataReady; }
            // PerformProcessing resets dataReady at the start of each pass, so a value set here
            // lasts only until the next pass.
            set { dataReady = value; }
        }
        /// <summary>
        /// The display response to be used 
        /// </summary>
        public ResponseEnum MeasurementParam
        {
            get { return measParam; }
            set
            {
                // Assigning the current value does nothing: no event is raised and no action flag
                // is set.
                if (measParam != value)
                {
                    // The cast compares the enum's underlying number. Values above 20 are rejected
                    // with an exception and measParam keeps its old value.
                    if ((int)value <= 20)
                    {
                        measParam = value;

                        // Let self be notified
                        if (measurementParamChangeEvent != null)
                            measurementParamChangeEvent(this, new ThreeParamEventArgs<ResponseEnum>(measParam, ChanNum, ActionClass.AppName));

                        // After notifying listeners, the setter marks the DSP measurement
                        // translation configuration as changed and reports a settings change, so
                        // the new response reaches the channel.
                        ActionClass.ActionFlag.SetOn(Impl.ActionClass.ActionBitField.Flag.DSPChannelMeasTranslationConfig);
                        ActionClass.SettingChanges();
                    }
                    else
                    {
                        throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.WindowSizeNotAvailable,
                                                                    "Selected response parameter not available",
                                                                    "Not Available");
                    }
                }
            }
        }
        /// <summary>
        /// True only when the parent's group delay is on and its order is BeforeSmoothing; any
        /// other combination yields false.
        /// </summary>
        private bool IsGroupDelayBeforeSmoothing
        {
            get
            {
                bool IsBefore = false;
                if (parentTrace.GroupDelay.IsOn && Parent.GroupDelayOrder == GroupDelayOrderTypeEnum.BeforeSmoothing)
                    IsBefore = true;

                return IsBefore;
            }
        }

        #region Implementation of IPostProcessingBase
        /// <summary>
        /// Start index of the first frequency point
        /// </summary>
        public override int StartProcessIndex
        {
            get
            {
                // Starts from the base index and moves it to the display start of the stage that
                // feeds this one. For example, a Group_Delay graph with BeforeSmoothing order and
                // smoothing off takes GroupDelay.DisplayStart. Any graph with smoothing on takes
                // Smoothing.DisplayStart. A non-group-delay graph with smoothing off keeps the
                // base value.
                int index = base.StartProcessIndex;
                if (parentTrace.GraphType == GraphTypeEnum.Group_Delay)
                {
                    if (parentTrace.GroupDelayOrder == GroupDelayOrderTypeEnum.BeforeSmoothing)
                    {
                        if (parentTrace.Smoothing.IsOn)
                            index = parentTrace.Smoothing.DisplayStart;
                        else
                            index = parentTrace.GroupDelay.DisplayStart;
                    }
                    else
                    {
                        if (parentTrace.Smoothing.IsOn)
                            index = parentTrace.Smoothing.DisplayStart;
                    }
                }
                else if (parentTrace.Smoothing.IsOn)
                {
                    index = parentTrace.Smoothing.DisplayStart;
                }

                return index;
            }
        }
        /// <summary>
        /// Start index of the last frequency point
        /// </summary>
        public override int StopProcessIndex
        {
            get
            {
                // Mirrors StartProcessIndex branch for branch, using the feeding stage's
                // DisplayStop. CheckIfEndOfPowerSweep compares the result with the last RawData
                // index.
                int index = base.StopProcessIndex;
                if (parentTrace.GraphType == GraphTypeEnum.Group_Delay)
                {
                    if (parentTrace.GroupDelayOrder == GroupDelayOrderTypeEnum.BeforeSmoothing)
                    {
                        if (parentTrace.Smoothing.IsOn)
                            index = parentTrace.Smoothing.DisplayStop;
                        else
                            index = parentTrace.GroupDelay.DisplayStop;
                    }
                    else
                    {
                        if (parentTrace.Smoothing.IsOn)
                            index = parentTrace.Smoothing.DisplayStop;
                    }
                }
                else if (parentTrace.Smoothing.IsOn)
                {
                    index = parentTrace.Smoothing.DisplayStop;
                }

                return index;
            }
        }

        /// <summary>
        /// Perform MFGC processing
        /// </summary>
        public override void PerformProcessing()
        {  
            try
            {
                // The output buffer is locked first and the raw data list second. Code that holds
                // both should take them in this same order.
                lock (parentTrace.InOutDataAfterMFGC)
                {
                    lock (RawData)
                    {
                        // Clearing dataReady first means it is true later in this pass only if
                        // CheckIfEndOfPowerSweep finds that this pass reached the last raw point.
                        dataReady = false;
                        if (GCProcessNeeded())
                        {
                            // Must run before DataReady is read below. Example: RawData has 11
                            // entries and StopProcessIndex is 10, so dataReady becomes true and a
                            // new processIndex is taken.
                            CheckIfEndOfPowerSweep();
                            if (processingParams != null)
                            {
                                if (DataReady)
                                {
                                    // With CW mode off, the point comes from the power sweep
                                    // frequency index; with CW on, it comes from the point index.
                                    // The chosen value is saved as lastProcessIndex.
                                    if (!ChannelComponents.LinearFrequencySweep.CwMode.IsCwOn)
                                        processIndex = processingParams.PwrSwpFreqIndex;
                                    else
                                        processIndex = processingParams.PointIndex;

                                    lastProcessIndex = processIndex;
                                }
                                else
                                {
                                    // Without ready data the previous index is reused, so the
                                    // buffer copy further down rewrites the same slot.
                                    processIndex = lastProcessIndex;
                                }
                            }
                            
                        }

                        // These two steps must come before any indexing. The first resets a
                        // processIndex beyond DisplayNumPoints-1 to 0, and the second sizes
                        // MFGCBuffer and CPNotFound so that processIndex is in range.
                        ValidateStartStopProcessIndex();
                        ConfigDataBuffsIfNeeded();
                        
                        // GCProcessNeeded is evaluated again because the buffer configuration in
                        // between may have run; its result decides between computing a point and
                        // plainly copying the data range.
                        if (GCProcessNeeded())
                        {
                            try
                            {
                                if (DataReady)
                                {
                                    //Only do it during the Sweep end
                                    if (DoPostProcessing(ProcessingParams, parentTrace))
                                    {
                                        // The result starts as 1+0i and
                                        // ProcessGainCompressionSearch writes it through ref. The
                                        // input is the S-parameter table chosen by
                                        // GetMeasurementData for the current MeasurementParam.
                                        FloatComplex result = new FloatComplex(1.0f);
                                        List<FloatComplex> comlexdata = ChannelComponents.SparamData[GetMeasurementData()].DataBuffer;
                                        ((GainCompression)parentTrace.GainCompression).ProcessGainCompressionSearch(comlexdata, RawData, processIndex, ref result);
                                        // If either part is NaN, the point is stored as 1+0i and
                                        // flagged in CPNotFound, so the display shows "Not Found"
                                        // instead of a number.
                                        if (float.IsNaN(result.Real) || float.IsNaN(result.Imag))
                                        {
                                            result.Real = 1.0f;
                                            result.Imag = 0.0f;
                                            CPNotFound[processIndex] = true;
                                        }
                                        else
                                            CPNotFound[processIndex] = false;

                                        MFGCBuffer[processIndex] = result;
                                    }
                                }
                                // This copy runs on every pass in which processing is needed, even
                                // when nothing was computed. The trace slot then shows the last
                                // stored result, or 1+0i from padding.
                                parentTrace.TraceBuffers[TraceDataBuffEnum.InOutDataAfterMFGC][processIndex] = MFGCBuffer[processIndex];
                            }
                            catch (Exception e)
                            {
                                // Errors are logged and swallowed, so a failed point keeps
                                // whatever MFGCBuffer and the trace buffer held before.
                                MtELWrapper.WriteErrorToEventLog("Exception caught in PerformProcessing of MFGC: " + e.Message); 
                            }
                        }
                        else
                        {
                            try
                            {
                                // When gain compression processing is not needed, the range from
                                // StartProcessIndex to StopProcessIndex is passed through from
                                // InOutData to InOutDataAfterMFGC unchanged.
                                parentTrace.TraceBuffers.CopyFromTo(
                                    TraceDataBuffEnum.InOutData, TraceDataBuffEnum.InOutDataAfterMFGC, 
                                    StartProcessIndex, StopProcessIndex, SysCtrl.IsSimulationMode);
                            }
                            catch (Exception ExceptionMessage)
                            {
                                MtELWrapper.WriteErrorToEventLog("InOutData Error: " + ExceptionMessage.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The outer catch logs the message, so exceptions never propagate out of
                // PerformProcessing to the caller.
                MtELWrapper.WriteErrorToEventLog(e.Message);
            }
        }

        #endregion

        // Helper functions

        private bool GCProcessNeeded()
        {
            bool isNeeded = false;
            // Needed only when both hold: the trace's MFGC is on and this channel's sweep type is
            // PowerSweep. A frequency sweep always takes the copy path.
            if (parentTrace.MFGC.IsOn && ChannelComponents.SysControl.ChannelCollection[ChannelComponents.ChanNum].TransmisionReflection.SweepType == SweepTypeEnum.PowerSweep)
                isNeeded = true;
            return isNeeded;
        }
 
        /// <summary>
        /// Find the correct SparamTable index based on the instrument response being displayed
        /// </summary>
        /// <returns></returns>
        public SparamTableEnum GetMeasurementData()
        {
            // PHI is the fallback, so any MeasurementParam other than AMP, DB, PH or REAL reads
            // the phase table.
            SparamTableEnum index = SparamTableEnum.PHI;

            switch (MeasurementParam)
            {
                case ResponseEnum.AMP:
                    {
                        index = SparamTableEnum.AMPI;
                        break;
                    }
                case ResponseEnum.DB:
                    {
                        index = SparamTableEnum.DBI;
                        break;
                    }
                case ResponseEnum.PH:
                    {
                        index = SparamTableEnum.PHI;
                        break;
                    }
                case ResponseEnum.REAL:
                    {
                        index = SparamTableEnum.REALI;
                        break;
                    }
            }
            return index;
        }

        /// <summary>
        /// Inform MFGC that display start and display stop properties changes
        /// </summary>
        public void InformMFGCDisplayPointsChange()
        {
            // Runs the same two steps, in the same order, that PerformProcessing runs on each
            // pass, so a display point change takes effect before the next sweep.
            ValidateStartStopProcessIndex();
            ConfigDataBuffsIfNeeded();
        }
        /// <summary>
        /// Configures MFGC buffer and GroupDelayAfterSmooth buffer based on what trace processing is needed
        /// </summary>
        private void ConfigDataBuffsIfNeeded()
        {
            // This initialization need to be done only once
            if (mfgcBuffer == null)
            {
                // mfgcBuffer is null only after the deserialization constructor, which does not
                // create it. It is then bound to the trace's InOutDataAfterMFGC list itself, so
                // MFGCBuffer and the trace buffer become one list.
                mfgcBuffer = parentTrace.TraceBuffers[TraceDataBuffEnum.InOutDataAfterMFGC];
                resizeDataBuff(MFGCBuffer, ProcessingParams.DisplayNumPoints);
            }

            // When on, both the trace buffer and MFGCBuffer are sized to DisplayNumPoints. When
            // off, only the trace buffer is sized, to the trace's full NumPoints, and MFGCBuffer
            // keeps its length.
            if (IsOn)
            {            
                if (parentTrace.TraceBuffers[TraceDataBuffEnum.InOutDataAfterMFGC].Count != DisplayNumPoints)
                {
                    resizeDataBuff(parentTrace.TraceBuffers[TraceDataBuffEnum.InOutDataAfterMFGC], DisplayNumPoints);
                }
            
                // Make Mfgc Same Size
                if (MFGCBuffer.Count != DisplayNumPoints)
                {
                    resizeDataBuff(MFGCBuffer, DisplayNumPoints);
                }

            }
            else if (parentTrace.TraceBuffers[TraceDataBuffEnum.InOutDataAfterMFGC].Count != parentTrace.NumPoints)
            {
                resizeDataBuff(parentTrace.TraceBuffers[TraceDataBuffEnum.InOutDataAfterMFGC], parentTrace.NumPoints);
            }

            // Make Mfgc Same Size
            if(CPNotFound.Count != MFGCBuffer.Count)
            {
                CPNotFound.Clear();
                for (int i = 0; i < MFGCBuffer.Count; i++)
                   CPNotFound.Add(false);
            }
        }

        /// <summary>
        /// This functions make sure DisplayStart and DisplayStop are not smaller than 
        /// StartProcessIndex or larger than StopProcessIndex.
        /// </summary>
        private void ValidateStartStopProcessIndex()
        {
            // When on, the display window collapses to the single point being processed. Example:
            // with DisplayNumPoints 5 and processIndex 7, both indexes become 0 and DisplayStart =
            // DisplayStop = 0.
            if (IsOn)
            {
                if (processIndex > DisplayNumPoints - 1)
                {
                    processIndex = 0;
                    lastProcessIndex = processIndex;
                }
                DisplayStart = DisplayStop = processIndex;
            }
            else
            {          // Change them if needed
                // When off, the window is only clamped inward. A DisplayStart already above
                // StartProcessIndex, or a DisplayStop below StopProcessIndex, is kept.
                if (DisplayStart < StartProcessIndex)
                {
                    DisplayStart = StartProcessIndex;
                }
                if (DisplayStop > StopProcessIndex)
                {
                    DisplayStop = StopProcessIndex;
                }
            }
        }

        /// <summary>
        /// Convenience function, call to adjust a buffers capacity and size to the requested "size"
        /// </summary>
        /// <param name="dataBuff">Buffer to modify</param>
        /// <param name="size">Desired size</param>
        private void resizeDataBuff(List<FloatComplex> dataBuff, int size)
        {
            // Grows by appending 1+0i entries and shrinks by cutting from the end, so existing
            // entries keep their indexes. Example: a count of 3 with size 5 adds two entries; a
            // count of 8 with size 5 removes indexes 5 to 7.
            if (dataBuff.Count < size)
            {
                int newElements = size - dataBuff.Count;
                FloatComplex blankElement = new FloatComplex(1.0f);
                for (int index = 0; index < newElements; index++)
                {
                    dataBuff.Add(blankElement);
                }
            }
            else if (dataBuff.Count > size)
            {
                int deleteElements = dataBuff.Count - size;
                dataBuff.RemoveRange(size, deleteElements);
            }
        }

        /// <summary>
        /// Get the MFGC result as FloatComplex
        /// </summary>
        public List<FloatComplex> MFGCBuffer
        {
            get { return mfgcBuffer; }
            internal set {mfgcBuffer = value;}
        }

        /// <summary>
        /// This function checks if the power sweep is done
        /// </summary>
        private void CheckIfEndOfPowerSweep()
        {
            // Sets dataReady only when the stop index is the last raw data index; it never clears
            // the flag, since PerformProcessing does that.
            if (StopProcessIndex == (RawData.Count - 1))
                dataReady = true;
        }

        /// <summary>
        /// Validate the selected measurement data from the trace is the same as the data driven from Mobius1.
        /// Also validate the result is not masked.
        /// </summary>
        /// <param name="param">Mobius1 driving port and measurement data</param>
        /// <param name="trace">Trace object which contains mask result</param>
        /// <returns></returns>
        private bool DoPostProcessing(IPostProcessingParam param, IIParentTrace trace)
        {
            bool doProcessing = false;
            // Processing happens only when the trace's driving port equals the current one and
            // AllOn of the MeasBit field holds against the trace's mask for that port; otherwise
            // the result is false.
            if (trace.Response.DrivingPort == param.CurrentDrivingPort)
            {
                ResponseTableBitField bitfield = new ResponseTableBitField(param.MeasBit);
                if (bitfield.AllOn(((Response)trace.Response).BitField[(int)trace.Response.DrivingPort].Mask))
                    doProcessing = true;
            }

            return doProcessing;
        }

        #region Helper File Save function
        public void DefaultTraceGraphResponse(ITrace t)
        {   
            // Switches the trace to the MFGC graph and a neutral response, saving the originals
            // only when they differ. Call RestoreTraceGraphResponse on the same object afterwards,
            // since the saved values are held here.
            if (t.GraphType != GraphTypeEnum.MFGC)
            {
                savedGraphType = t.GraphType;
                isGraphTypeSaved = true;
                t.GraphType = GraphTypeEnum.MFGC;
            }
            // A named response is saved with its driving port, then replaced by Null on port1.
            if (t.Response.ParamName != ResponseEnum.Null)
            {
                savedResponseType = t.Response.ParamName;
                savedDrivingPort = t.Response.DrivingPort;
                t.SetResponse(ResponseEnum.Null);
                t.Response.DrivingPort = PortNumberEnum.port1;
                isResponseTypeSaved = true;
            }
            else if ((t.Response.Numerator != ParamDefEnum.S22) || (t.Response.Denominator != ParamDefEnum.S33))
            {
                savedResponseType = ResponseEnum.Null;
                savedDenom = t.Response.Denominator;
                savedNum = t.Response.Numerator;
                savedDrivingPort = t.Response.DrivingPort;
                t.Response.Numerator = ParamDefEnum.S22;
                t.Response.Denominator = ParamDefEnum.S33;
                t.Response.DrivingPort = PortNumberEnum.port1;
                isResponseTypeSaved = true;
            }
        }

        public void RestoreTraceGraphResponse(ITrace t)
        {
            // Only what DefaultTraceGraphResponse flagged is restored. The flags are then cleared,
            // so a second call changes nothing.
            if (isGraphTypeSaved)
            {
                t.GraphType = savedGraphType;
                isGraphTypeSaved = false;
            }
            if (isResponseTypeSaved)
            {
                if (savedResponseType !=  ResponseEnum.Null)
                {
                    t.SetResponse(savedResponseType);
                    t.Response.DrivingPort = savedDrivingPort;
                }
                else
                {
                    // A saved pair equal to S22/S33 is not written back, since the trace already
                    // holds that pair.
                    if ((savedNum != ParamDefEnum.S22) || (savedDenom != ParamDefEnum.S33))
                    {
                        t.Response.Numerator = savedNum;
                        t.Response.Denominator = savedDenom;
                        t.Response.DrivingPort = savedDrivingPort;
                    }
                }
                isResponseTypeSaved = false;
            }
        }

        /// <summary>
        /// Final data values depending on what trace type is being displayed.
        /// This implements the draw Magnitude graph type
        /// </summary>
        /// <param name="upperGraphData">Upper graph data</param>
        /// <param name="lowerGraphData">Lower graph data</param>
        /// <returns>True if upper and lower data are available, false if only upper data</returns>
        public bool GetResultData(ref List<float> upperGraphData, ref List<float> lowerGraphData)
        {
            bool rv = true;
            IFinalData finalData = parentTrace.FinalData;

            // For upper, the real values fill the upper list and the lower list is filled with
            // NaN. For lower, the imaginary values go into the upper list. The upper reference is
            // set to the trace's own list, while the lower list is filled in place and so must be
            // non-null.
            switch (GetFinalDataEnum((Trace)parentTrace))
            {
                case FinalDataEnum.upper:
                    upperGraphData = finalData.RealValues;
                    fillDataWithNaN(finalData, ref lowerGraphData);
                    rv = false;
                    break;
                case FinalDataEnum.lower:
                    upperGraphData = finalData.ImagValue;
                    fillDataWithNaN(finalData, ref lowerGraphData);
                    rv = false;
                    break;
                case FinalDataEnum.both:
                    upperGraphData = finalData.RealValues;
                    lowerGraphData = finalData.ImagValue;
                    break;
            }

            return rv;
        }

        private void fillDataWithNaN(IFinalData finalData, ref List<float> data)
        {
            // Fills the caller's list with one NaN per final data point, replacing whatever it
            // held.
            data.Clear();
            for (int index = 0; index < finalData.Count; index++)
            {
                data.Add(float.NaN);
            }
        }
        /// <summary>
        /// The list of frequency to be displayed on the X-Axis
        /// </summary>
        /// <returns>The frequency values</returns>
        public double[] GetFreqData()
        {
            // The count is one less than the list length, so the last FrequencyList entry is left
            // out. Example: 11 frequencies give 10 values.
            int count = ChannelComponents.LinearFrequencySweep.FrequencyList.Length - 1;
            double[] data = new double[count];
            for (int ctr = 0; ctr < count; ctr++)
            {
                 data[ctr] = ChannelComponents.LinearFrequencySweep.FrequencyList[ctr];
            }
            return data;
        }

        /// <summary>
        /// Final data string values depending on what trace type is being displayed.
        /// This implements the draw Magnitude graph type
        /// </summary>
        /// <param name="upperGraphResult">Upper graph data</param>
        /// <param name="lowerGraphResult">Lower graph data</param>
        /// <returns>True if upper and lower display, and false if only upper display</returns>
        public bool GenerateResultStrings(ref List<string> upperGraphResult, ref List<string> lowerGraphResult)
        {
            bool rv = true;

            // The number of points comes from the Numerator final data and bounds every loop
            // below, so RealValues and ImagValue must hold at least that many entries.
            int numOfFrequencypoints = parentTrace.FinalData[ObneTec.MTEnum.FinalDataEnum.Numerator].Count;
            IFinalData finalData = parentTrace.FinalData;

            upperGraphResult.Clear();
            lowerGraphResult.Clear();
            Terminator.TerminatorType topLabel = Terminator.TerminatorType.RAW_NUMBER;
            Terminator.TerminatorType bottomLabel =Terminator.TerminatorType.RAW_NUMBER;
            // Unit labels for the upper and lower strings depend on the graph type and default to
            // raw numbers.
            UnitConversion.GetTerminatorTypePerGraphType(parentTrace.GraphType, ref topLabel, ref bottomLabel);

            switch (GetFinalDataEnum((Trace)parentTrace))
            {
                case FinalDataEnum.both:
                    for (int resultCtr = 0; resultCtr < numOfFrequencypoints; resultCtr++)
                    {
                        upperGraphResult.Add(UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWPredefinedDecimalPlaces(
                                (double)(finalData.RealValues[resultCtr]), topLabel));
                        lowerGraphResult.Add(UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWPredefinedDecimalPlaces(
                                (double)(finalData.ImagValue[resultCtr]), bottomLabel));
                    }
                    break;
                case FinalDataEnum.upper:
                    for (int resultCtr = 0; resultCtr < numOfFrequencypoints; resultCtr++)
                    {
                        upperGraphResult.Add(UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWPredefinedDecimalPlaces(
                                (double)(finalData.RealValues[resultCtr]), topLabel));
                        lowerGraphResult.Add("Not Available");
                    }
                    rv = false;
                    break;
                case FinalDataEnum.lower:
                    for (int resultCtr = 0; resultCtr < numOfFrequencypoints; resultCtr++)
                    {
                        // For lower-only graphs, the imaginary values are formatted into the upper
                        // list using the top label, and each lower entry reads "Not Available".
                        upperGraphResult.Add(UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWPredefinedDecimalPlaces(
                                (double)(finalData.ImagValue[resultCtr]), topLabel));
                        lowerGraphResult.Add("Not Available");
                    }
                    rv = false;
                    break;
            }

            // Replaces the strings of flagged points with "Not Found"; the return value is passed
            // on so that only the lists in use are changed.
            checkForCPNotFound(rv, ref upperGraphResult, ref lowerGraphResult);

            return rv;
        }

        private void checkForCPNotFound(bool withLowerString,
                                        ref List<string> upperResult,
                                        ref List<string> lowerResult)
        {
            if (withLowerString)
            {
                // Indexes both lists by CPNotFound's length, so the result lists must be at least
                // as long as the flag list.
                for (int index = 0; index < CPNotFound.Count; index++)
                {
                    if (CPNotFound[index])
                    {
                        upperResult[index] = "Not Found";
                        lowerResult[index] = "Not Found";
                    }
                }
                return;
            }

            for (int index = 0; index < CPNotFound.Count; index++)
            {
                if (CPNotFound[index])
                {
                    upperResult[index] = "Not Found";
                }
            }
        }

        /// <summary>
        /// The list of frequency to be displayed on the X-Axis
        /// </summary>
        /// <returns>The frequencies as display strings</returns>
        public string[] GenerateFreqStrings()
        {
            double[] freqList=ChannelComponents.LinearFrequencySweep.FrequencyList;
            // Same count rule as GetFreqData: the last frequency is dropped, and each value is
            // formatted in Hz.
            int count = ChannelComponents.LinearFrequencySweep.FrequencyList.Length - 1;
            string[] freqData = new string[count];
            for (int ctr = 0; ctr < count; ctr++)
            {
                freqData[ctr] = UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWPredefinedDecimalPlaces(
                    freqList[ctr], Terminator.TerminatorType.Hz);
            }
            return freqData;
        }
       
        /// <summary>
        /// Save the current graph data to a file specified
        /// </summary>
        /// <param name="filename">file to store the data into</param>
        public void SaveToTextFile(string filename)
        {
            try
            {
                
                // File.CreateText creates the file or overwrites an existing one.
                using (StreamWriter datafile = File.CreateText(filename))
                {

                    string[] freqData = GenerateFreqStrings();// data
                 
                    List<string> graphDataUpper = new List<string>();
                    List<string> graphDataLower = new List<string>();

                    string freq_Data = "Frequency";
                    string data1 = "Result";
                    string data2 = "Result (Lower)";

                    writeHeader(datafile);

                    // A true return gives three columns (frequency, upper, lower); false gives
                    // two. Each loop runs over the frequency count, so the result lists must hold
                    // at least that many entries.
                    if (GenerateResultStrings(ref graphDataUpper, ref graphDataLower))
                    {
                        data1 = "Result (Upper)";
                        datafile.WriteLine(padRight(freq_Data) + padRight(data1) + data2);
                        datafile.WriteLine("-----------------------------------------------------------------------------------------------------------------------");
                        for (int ctr = 0; ctr < freqData.Length; ctr++)
                        {
                            datafile.WriteLine(padRight(freqData[ctr]) + padRight(graphDataUpper[ctr]) + graphDataLower[ctr]);
                        }
                    }
                    else
                    {
                        data1 = "Result";
                        datafile.WriteLine(padRight(freq_Data) + data1);
                        datafile.WriteLine("--------------------------------------------------------------------------------");
                        for (int ctr = 0; ctr < freqData.Length; ctr++)
                        {
                            datafile.WriteLine(padRight(freqData[ctr]) + graphDataUpper[ctr]);
                        }
                    }
                    datafile.Close();

                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        private string padRight(string data)
        {
            // Pads to 20 characters and adds two tabs. Longer strings are not cut, so a column can
            // shift.
            return data.PadRight(20) + "\t\t";
        }

        private void writeHeader(StreamWriter sw)
        {
            //Write to the Channel
            sw.WriteLine(channelComponents.ChanNum + "_" + parentTrace.TraceNum + ": " + GetResponseString());
            sw.WriteLine("Date/ Time: " + DateTime.Now.ToString());
            sw.WriteLine("-----------------------------------------------------------------------------------------------------------------------");
            sw.WriteLine("");
        }

        public string GetResponseString()
        {
            TraceHelper helper = new TraceHelper((Trace)parentTrace);
            return helper.buildparameter(parentTrace.Response);
        }

        /// <summary>
        /// Tells which graph halves carry MFGC data: upper and lower mean one half, both means two.
        /// </summary>
        internal enum FinalDataEnum
        {
            upper = 0,   // upper graph only
            lower,   // lower graph only
            both    // upper and lower graph
        }        

        private FinalDataEnum GetFinalDataEnum(Trace hostTrace)
        {
            // Graph types not listed below fall back to upper.
            FinalDataEnum result = FinalDataEnum.upper;
            try
            {
                switch (hostTrace.GraphType)
                {
                    case GraphTypeEnum.Lin_Mag:
                    case GraphTypeEnum.Log_Mag:
                    case GraphTypeEnum.PVA:
                    case GraphTypeEnum.VSWR:
                    case GraphTypeEnum.Smith_Parameter:
                    case GraphTypeEnum.Real:
                    case GraphTypeEnum.Polar_Real:
                    case GraphTypeEnum.Polar_Imag:
                    case GraphTypeEnum.Real_Time_Mag:
                    case GraphTypeEnum.Normalized_Mag:
                        result = FinalDataEnum.upper;
                        break;
                    case GraphTypeEnum.Phase:
                    case GraphTypeEnum.Im_Time:
                    case GraphTypeEnum.Group_Delay:
                    case GraphTypeEnum.Imaginary:
                        result = FinalDataEnum.lower;
                        break;
                    case GraphTypeEnum.Lin_Mag_Phase:
                    case GraphTypeEnum.Log_Mag_Phase:
                    case GraphTypeEnum.VSWR_Phase:
                    case GraphTypeEnum.Group_Delay_Phase:
                    case GraphTypeEnum.Im_Time_Re_Time:
                    case GraphTypeEnum.Real_Imaginary:
                    case GraphTypeEnum.Smith_Phase:
                    case GraphTypeEnum.Smith_LogMag:
                    case GraphTypeEnum.Polar_Mag_Phase:
                    case GraphTypeEnum.Imag_Time_Real_Time:
                    case GraphTypeEnum.Smith_Real:
                    case GraphTypeEnum.Smith_Imag:
                    case GraphTypeEnum.Real_Imag_Time:
                    case GraphTypeEnum.Imag_Time_Real:
                    case GraphTypeEnum.Polar_Log_Mag_Phase:
                    case GraphTypeEnum.Imag_Time_Real_Imag:
                    case GraphTypeEnum.Real_Imag_Real_Time:
                    case GraphTypeEnum.Imag_Real_Imag_Time:
                    case GraphTypeEnum.Real_Imag_Imag_Time:
                    case GraphTypeEnum.Smith_R_Loop:
                    case GraphTypeEnum.Smith_X_Loop:
                        result = FinalDataEnum.both;
                        break;
                }
            }
            catch 
            {
                throw;
            }

            return result;
        }
        #endregion

        #region ISerializable Members

        /// <summary>
        /// Deserialization constructor
        /// </summary>
        /// <param name="info">serialization info used to deserialize obj</param>
        /// <param name="context">serialization context used to derserialize obj</param>
        public MFGC(SerializationInfo info, StreamingContext context)
        {
            // Only measParam is read. parentTrace and mfgcBuffer stay null, and a missing entry
            // leaves measParam at PH.
            try
            {
                measParam = (ResponseEnum)info.GetValue("MeasParam", typeof(ResponseEnum));
            }
            catch (Exception)
            {                
                // This field was added late, so older serialized data may not contain it.
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // Only measParam is written; no other state is serialized.
                info.AddValue("MeasParam", measParam);
            }
            catch (Exception)
            {
            }
        }

        public void InitializeFromClone(IMFGC clone)
        {
            // Copies the value directly, so unlike the MeasurementParam setter it raises no event,
            // sets no action flag and skips the range check.
            measParam = clone.MeasurementParam;
        }

        public void SetToDefault()
        {
            // Resets to PH directly, without notifying listeners or flagging a settings change.
            measParam = ResponseEnum.PH;
        }

        #endregion
    }
}
