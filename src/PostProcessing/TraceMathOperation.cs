/*
 * Applies arithmetic post-processing to a trace's complex data in two independent stages. The
 * first combines the trace's own data with a memory buffer when the view mode is MEM_R_DATA. The
 * second combines the data of two traces of the channel when it is switched on. Each stage has its
 * own add, subtract, multiply or divide selection, and PerformProcessing runs the memory stage
 * first and then the intra-trace stage, under the processing parameters' sync object. Property
 * setters store the value, call AddToProcessQueue only when the affected stage is active, and
 * raise a change event carrying the value, channel number and application name.
 */
namespace VallaLio.Impl.PostProcessing {
    using System;
    using System.Collections.Generic;

    using ObneTec.PostProcessing;
    using ObneTec;
    using ObneTec.MTEnum;
    using CenterSpace.NMath.Core;
    using System.Runtime.Serialization;

    /// <summary>
    /// Keeps two separate operation selections, dataMemOpType for the memory stage and
    /// operationType for the intra-trace stage, so changing one never alters the other; both start
    /// as DIV.
    /// </summary>
    [Serializable]
    internal class TraceMathOperation : PostProcessingControlBase, ITraceMathOperations, IIntraTraceOp, ISerializable {

        #region Local Memberss

        /// <summary>
        /// Owning trace, source of the buffers read and written and of the MFGC, group delay and
        /// smoothing windows that set the processing range; not restored by the deserialization
        /// constructor.
        /// </summary>
        IIParentTrace parentTrace;
        /// <summary>
        /// Only MEM_R_DATA enables the memory stage; the value is set through the internal
        /// ViewTraceMode setter, which does not queue reprocessing.
        /// </summary>
        ViewTraceEnum viewTraceMode;
        MathOperationEnum dataMemOpType = MathOperationEnum.DIV;
        /// <summary>
        /// operand1 has no initializer, so it starts at the enum's default value while operand2
        /// starts at TRACE2; SetToDefault sets them to TRACE1 and TRACE2.
        /// </summary>
        TraceEnum operand1, operand2 = TraceEnum.TRACE2;
        /// <summary>
        /// RAW makes an intra-trace operand read the other trace's live data; MEM makes it read
        /// that trace's RAW_DATA_MEM buffer.
        /// </summary>
        IntraTraceDataUsageTypeEnum operand1Type = IntraTraceDataUsageTypeEnum.RAW, operand2Type = IntraTraceDataUsageTypeEnum.RAW;
        bool intraTraceIsOn;
        MathOperationEnum operationType = MathOperationEnum.DIV;
        /// <summary>
        /// Copied from the parent in the constructor and not serialized.
        /// </summary>
        TraceEnum traceNum;
        /// <summary>
        /// Second operand of the memory stage; it stays null until assigned through MemoryInOutBuf,
        /// and every Perform call indexes it over the whole range.
        /// </summary>
        List<FloatComplex> memoryInOutBuf;

        #endregion

        #region Events

        /// <summary>
        /// Each of these events is raised by its setter in a finally block, so it fires even when
        /// the value is unchanged or the setter throws.
        /// </summary>
        public event System.EventHandler<ThreeParamEventArgs<TraceEnum>> Operand1ChangedEvent;
        public event System.EventHandler<ThreeParamEventArgs<TraceEnum>> Operand2ChangedEvent;
        public event System.EventHandler<ThreeParamEventArgs<MathOperationEnum>> IntraTraceOperationTypeChangedEvent;
        public event System.EventHandler<ThreeParamEventArgs<IntraTraceDataUsageTypeEnum>> Operand1DataTypeChangedEvent;
        public event System.EventHandler<ThreeParamEventArgs<IntraTraceDataUsageTypeEnum>> Operand2DataTypeChangedEvent;
        public event System.EventHandler<ThreeParamEventArgs<bool>> IntraTraceIsOnChangedEvent;

        #endregion

        #region Constructor

        /// <summary>
        /// Takes the action class and trace number from the parent, so the parent must already be
        /// wired up; the same ActionClass supplies the channel number and app name for every event.
        /// </summary>
        public TraceMathOperation(IIParentTrace parent)
            : base(parent.ActionClass) {
            this.parentTrace = parent;
            this.TraceNum = parent.TraceNum;
            base.IsATraceProcessing = true;
        }

        /// <summary>
        /// Restores the eight settings under the same keys GetObjectData writes; parentTrace,
        /// traceNum and memoryInOutBuf stay at their defaults, and any missing key is logged and
        /// the exception rethrown.
        /// </summary>
        private TraceMathOperation(SerializationInfo info, StreamingContext context) {
            try {
                this.dataMemOpType = (MathOperationEnum)info.GetValue("DataMemOpType", typeof(MathOperationEnum));
                this.viewTraceMode = (ViewTraceEnum)info.GetValue("ViewTraceMode", typeof(ViewTraceEnum));
                this.operand1 = (TraceEnum)info.GetValue("Operand1", typeof(TraceEnum));
                this.operand2 = (TraceEnum)info.GetValue("Operand2", typeof(TraceEnum));
                this.operand1Type = (IntraTraceDataUsageTypeEnum)info.GetValue("Operand1Type", typeof(IntraTraceDataUsageTypeEnum));
                this.operand2Type = (IntraTraceDataUsageTypeEnum)info.GetValue("Operand2Type", typeof(IntraTraceDataUsageTypeEnum));
                this.operationType = (MathOperationEnum)info.GetValue("OperationType", typeof(MathOperationEnum));
                this.intraTraceIsOn = info.GetBoolean("IntraTraceIsOn");
            }
            catch (Exception e) {
                MtELWrapper.WriteErrorToEventLog("Error in Deserialization of TraceMathOperation", e);
                throw e;
            }
        }

        #endregion

        #region ISerializable implementation

        /// <summary>
        /// Writes exactly the eight settings read back by the deserialization constructor; a key
        /// renamed here must be renamed there too.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) {
            try {
                info.AddValue("DataMemOpType", this.dataMemOpType);
                info.AddValue("ViewTraceMode", this.viewTraceMode);
                info.AddValue("Operand1", this.operand1);
                info.AddValue("Operand2", this.operand2);
                info.AddValue("Operand1Type", this.operand1Type);
                info.AddValue("Operand2Type", this.operand2Type);
                info.AddValue("OperationType", this.operationType);
                info.AddValue("IntraTraceIsOn", this.intraTraceIsOn);
            }
            catch (Exception e) {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of TraceMathOperation", e);
                throw e;
            }
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Copies the eight settings straight into the fields, so unlike the property setters it
        /// raises no events and queues no reprocessing.
        /// </summary>
        internal void InitializeFromClone(TraceMathOperation clone) {
            this.dataMemOpType = clone.DataMemOperationType;
            this.viewTraceMode = clone.ViewTraceMode;
            this.operand1 = clone.Operand1;
            this.operand2 = clone.Operand2;
            this.operand1Type = clone.Operand1DataType;
            this.operand2Type = clone.Operand2DataType;
            this.operationType = clone.IntraTraceOperationType;
            this.intraTraceIsOn = clone.IntraTraceIsOn;
        }

        /// <summary>
        /// Goes through the public setters for most values, so change events fire and, while the
        /// intra-trace stage is still on, Operand1 and Operand2 can queue reprocessing before
        /// IntraTraceIsOn is cleared. ViewTraceMode is set through its field.
        /// </summary>
        internal void SetToDefault() {
            this.DataMemOperationType = MathOperationEnum.DIV;
            this.viewTraceMode = ViewTraceEnum.RAWDATA;
            this.Operand1 = TraceEnum.TRACE1;
            this.Operand2 = TraceEnum.TRACE2;
            // Clearing the intra-trace flag before the data types are set means the MEM validation
            // in their setters is skipped and their ApplyIntraTrace calls queue nothing.
            this.IntraTraceIsOn = false;
            this.Operand1DataType = IntraTraceDataUsageTypeEnum.RAW;
            this.Operand2DataType = IntraTraceDataUsageTypeEnum.RAW;
            this.IntraTraceOperationType = MathOperationEnum.DIV;
        }

        #endregion

        #region Gets/Sets

        /// <summary>
        /// Queues a reprocessing pass only while the intra-trace stage is on; it reads the flag
        /// after the setter has stored it, so switching the stage off queues nothing and switching
        /// it on does.
        /// </summary>
        private void ApplyIntraTrace() {
            if (this.IntraTraceIsOn) {
                this.AddToProcessQueue(false);
            }
        }

        /// <summary>
        /// Same pattern for the memory stage: a new memory operation is only queued when the trace
        /// is showing MEM_R_DATA.
        /// </summary>
        private void ApplyDataMemMath() {
            if (this.ViewTraceMode == ViewTraceEnum.MEM_R_DATA) {
                this.AddToProcessQueue(false);
            }
        }

        /// <summary>
        /// Setting the current value again skips the queue but still raises Operand1ChangedEvent;
        /// any exception is logged and rethrown before the finally block raises the event.
        /// </summary>
        public TraceEnum Operand1 {
            get { return this.operand1; }
            set {
                try {
                    if (this.operand1 != value) {
                        operand1 = value;
                        ApplyIntraTrace();
                    }
                }
                catch (Exception e) {
                    MtELWrapper.WriteErrorToEventLog("Error in setting operand1 in TraceMathOperations.", e);
                    throw e;
                }
                finally {
                    if (Operand1ChangedEvent != null)
                        Operand1ChangedEvent(this, new ThreeParamEventArgs<TraceEnum>(this.operand1, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
            }
        }

        public TraceEnum Operand2 {
            get { return this.operand2; }
            set {
                try {
                    if (value != this.operand2) {
                        this.operand2 = value;
                        ApplyIntraTrace();
                    }
                }
                catch (Exception e) {
                    MtELWrapper.WriteErrorToEventLog("Error in setting operand2 in TraceMathOperations.", e);
                    throw e;
                }
                finally {
                    if (Operand2ChangedEvent != null)
                        Operand2ChangedEvent(this, new ThreeParamEventArgs<TraceEnum>(this.operand2, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
            }
        }

        /// <summary>
        /// Selects the intra-trace operation only; the memory stage uses DataMemOperationType.
        /// </summary>
        public MathOperationEnum IntraTraceOperationType {
            get { return this.operationType; }
            set {
                try {
                    if (this.operationType != value) {
                        this.operationType = value;
                        ApplyIntraTrace();
                    }
                }
                catch (Exception e) {
                    MtELWrapper.WriteErrorToEventLog("Error in setting IntraTraceOperationType in TraceMathOperations.", e);
                    throw e;
                }
                finally {
                    if (IntraTraceOperationTypeChangedEvent != null)
                        IntraTraceOperationTypeChangedEvent(this, new ThreeParamEventArgs<MathOperationEnum>(this.operationType, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
            }
        }

        /// <summary>
        /// Unlike the other setters this one has no try block; the event fires on every assignment,
        /// with the stored value.
        /// </summary>
        public bool IntraTraceIsOn {
            get { return this.intraTraceIsOn; }
            set {
                if (this.intraTraceIsOn != value) {
                    this.intraTraceIsOn = value;
                    ApplyIntraTrace();
                }
                if (IntraTraceIsOnChangedEvent != null)
                    IntraTraceIsOnChangedEvent(this, new ThreeParamEventArgs<bool>((bool)this.intraTraceIsOn, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
            }
        }

        /// <summary>
        /// MEM is refused only while the intra-trace stage is on and operand1's trace is not in
        /// MEM_R_DATA; the VNAArgumentException leaves operand1Type unchanged, but the finally
        /// block still raises the event with the old value. With the stage off, MEM is stored
        /// unchecked and CheckAppropriateTraceBuff later falls back to RAW.
        /// </summary>
        public IntraTraceDataUsageTypeEnum Operand1DataType {
            get { return this.operand1Type; }
            set {
                try {
                    //if in MD mode and data mem not chosen, raise error
                    if (this.IntraTraceIsOn && value == IntraTraceDataUsageTypeEnum.MEM) {
                        if (ChannelComponents.TraceCollection[operand1].ViewTraceMode != ViewTraceEnum.MEM_R_DATA) {
                            throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.ArgumentOutOfRangeException,
                                "Not in DataMemMath mode", "Invalid selection.");
                        }
                    }

                    if (operand1Type != value) {
                        operand1Type = value;
                        ApplyIntraTrace();
                    }
                }
                catch (VNAException.VNAArgumentException e) {
                    throw e;
                }
                finally {
                    if (Operand1DataTypeChangedEvent != null)
                        Operand1DataTypeChangedEvent(this, new ThreeParamEventArgs<IntraTraceDataUsageTypeEnum>(this.operand1Type, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
            }
        }

        /// <summary>
        /// Same rules as Operand1DataType, checked against the trace chosen by operand2.
        /// </summary>
        public IntraTraceDataUsageTypeEnum Operand2DataType {
            get { return this.operand2Type; }
            set {
                try {
                    //if in MD mode and data mem not chosen, raise error
                    if (this.IntraTraceIsOn && value == IntraTraceDataUsageTypeEnum.MEM) {
                        if (ChannelComponents.TraceCollection[operand2].ViewTraceMode != ViewTraceEnum.MEM_R_DATA) {
                            throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.ArgumentOutOfRangeException,
                                "Not in DataMemMath mode", "Invalid selection.");
                        }
                    }

                    if (operand2Type != value) {
                        operand2Type = value;
                        ApplyIntraTrace();
                    }
                }
                catch (VNAException.VNAArgumentException e) {
                    throw e;
                }
                finally {
                    if (Operand2DataTypeChangedEvent != null)
                        Operand2DataTypeChangedEvent(this, new ThreeParamEventArgs<IntraTraceDataUsageTypeEnum>(this.operand2Type, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
            }
        }

        /// <summary>
        /// Replaces the reference without copying or notifying; the memory stage reads whatever
        /// list is held here at processing time.
        /// </summary>
        public System.Collections.Generic.List<FloatComplex> MemoryInOutBuf {
            get { return memoryInOutBuf; }
            set {
                memoryInOutBuf = value;
            }
        }

        public TraceEnum TraceNum {
            get { return traceNum; }
            set { traceNum = value; }
        }

        #endregion

        #region ITraceDataMemMath Membess

        /// <summary>
        /// Declared as a plain EventHandler, yet raised with ThreeParamEventArgs carrying the new
        /// operation, channel number and app name, so handlers must cast the args.
        /// </summary>
        public event System.EventHandler DataMemOperationTypeEvent;

        /// <summary>
        /// Changes only queue reprocessing when the view mode is MEM_R_DATA; the event fires on
        /// every set, including unchanged values.
        /// </summary>
        public MathOperationEnum DataMemOperationType {
            get { return dataMemOpType; }
            set {
                try {
                    if (value != this.dataMemOpType) {
                        this.dataMemOpType = value;
                        ApplyDataMemMath();
                    }
                }
                catch (VNAException.VNAArgumentException e) {
                    throw e;
                }
                finally {
                    if (this.DataMemOperationTypeEvent != null)
                        this.DataMemOperationTypeEvent(this, new ThreeParamEventArgs<MathOperationEnum>(this.dataMemOpType, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
            }
        }

        /// <summary>
        /// Changing the mode here does not queue processing; the next PerformProcessing reads it.
        /// </summary>
        public ViewTraceEnum ViewTraceMode {
            get { return viewTraceMode; }
            internal set {
                if (viewTraceMode != value) {
                    viewTraceMode = value;
                }
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The display start of later stages overrides earlier ones: the base index, then MFGC when
        /// it exists and is on, then group delay or smoothing. Example: MFGC on with DisplayStart
        /// 5, first-order group delay graph, smoothing off, GroupDelay.DisplayStart 3, gives 3;
        /// with smoothing on it gives Smoothing.DisplayStart instead.
        /// </summary>
        public override int StartProcessIndex {
            get {
                int idx = base.StartProcessIndex;
                if (this.parentTrace.MFGC != null && this.parentTrace.MFGC.IsOn)
                    idx = this.parentTrace.MFGC.DisplayStart;

                // For a first-order group delay graph the group delay window always wins unless
                // smoothing is on; for every other graph or order only an active smoothing stage
                // replaces the earlier index.
                if (this.parentTrace.GraphType == GraphTypeEnum.GROUPDELAY) {
                    if (this.parentTrace.GroupDelayOrder == GroupDelayOrderTypeEnum.FIRST) {
                        if (this.parentTrace.Smoothing.IsOn) {
                            idx = this.parentTrace.Smoothing.DisplayStart;
                        }
                        else {
                            idx = this.parentTrace.GroupDelay.DisplayStart;
                        }
                    }
                    else if (this.parentTrace.Smoothing.IsOn) {
                        idx = this.parentTrace.Smoothing.DisplayStart;
                    }
                }
                else if (this.parentTrace.Smoothing.IsOn)
                    idx = this.parentTrace.Smoothing.DisplayStart;
                return idx;
            }
        }

        /// <summary>
        /// Mirrors StartProcessIndex with DisplayStop values; the result is used as an inclusive
        /// upper bound, so it must be below each buffer's Count.
        /// </summary>
        public override int StopProcessIndex {
            get {
                int idx = base.StopProcessIndex;
                if (this.parentTrace.MFGC != null && this.parentTrace.MFGC.IsOn)
                    idx = this.parentTrace.MFGC.DisplayStop;

                if (this.parentTrace.GraphType == GraphTypeEnum.GROUPDELAY) {
                    if (this.parentTrace.GroupDelayOrder == GroupDelayOrderTypeEnum.FIRST) {
                        if (this.parentTrace.Smoothing.IsOn) {
                            idx = this.parentTrace.Smoothing.DisplayStop;
                        }
                        else {
                            idx = this.parentTrace.GroupDelay.DisplayStop;
                        }
                    }
                    else if (this.parentTrace.Smoothing.IsOn) {
                        idx = this.parentTrace.Smoothing.DisplayStop;
                    }
                }
                else if (this.parentTrace.Smoothing.IsOn)
                    idx = this.parentTrace.Smoothing.DisplayStop;

                return idx;
            }
        }

        /// <summary>
        /// Writes EXTDATA[i] = RAWDATA[i] op MemoryInOutBuf[i] for i from start to stop inclusive,
        /// using DataMemOperationType; an operation outside the four cases leaves EXTDATA
        /// untouched.
        /// </summary>
        private void GenerateDataMemoryOperation() {
            List<FloatComplex> data = this.parentTrace.TraceBuffers[TraceDataBuffEnum.RAWDATA];
            List<FloatComplex> dataMem = this.parentTrace.TraceBuffers[TraceDataBuffEnum.EXTDATA];
            int start = this.StartProcessIndex;
            int stop = this.StopProcessIndex;
            switch (this.DataMemOperationType) {
                case MathOperationEnum.ADD:
                    PerformAddition(dataMem, data, this.MemoryInOutBuf, start, stop);
                    break;
                case MathOperationEnum.SUB:
                    PerformSubtraction(dataMem, data, this.MemoryInOutBuf, start, stop);
                    break;
                case MathOperationEnum.MUL:
                    PerformMultiplication(dataMem, data, this.MemoryInOutBuf, start, stop);
                    break;
                case MathOperationEnum.DIV:
                    PerformDivision(dataMem, data, this.MemoryInOutBuf, start, stop);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The output list gets input[i] op MemoryInOutBuf[i]; passing the same list as both input
        /// and output updates it in place, which both calls in PerformProcessing(input, start,
        /// stop) do.
        /// </summary>
        internal void GenerateDataMemoryOperation(List<FloatComplex> input, List<FloatComplex> output, int start , int stop) {
            List<FloatComplex> data = input;
            List<FloatComplex> dataMem = output;
            switch (this.DataMemOperationType) {
                case MathOperationEnum.ADD:
                    PerformAddition(dataMem, data, this.MemoryInOutBuf,  start, stop);
                    break;
                case MathOperationEnum.SUB:
                    PerformSubtraction(dataMem, data, this.MemoryInOutBuf,  start, stop);
                    break;
                case MathOperationEnum.MUL:
                    PerformMultiplication(dataMem, data, this.MemoryInOutBuf,  start, stop);
                    break;
                case MathOperationEnum.DIV:
                    PerformDivision(dataMem, data, this.MemoryInOutBuf,  start, stop);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Iterates from StartProcessIndex to StopProcessIndex inclusive, re-reading both
        /// properties on each pass, and writes rawData[i] + memData[i] into outputbuffer.
        /// </summary>
        private void DataMemoryAdd(List<FloatComplex> outputbuffer, List<FloatComplex> rawData, List<FloatComplex> memData) {
            for (int ii = this.StartProcessIndex; ii <= this.StopProcessIndex; ii++) {
                outputbuffer[ii] = rawData[ii] + memData[ii];
            }
        }

        /// <summary>
        /// Same range rules as DataMemoryAdd, storing rawData[i] - memData[i].
        /// </summary>
        private void DataMemorySubtract(List<FloatComplex> outputbuffer, List<FloatComplex> rawData, List<FloatComplex> memData) {
            for (int ii = this.StartProcessIndex; ii <= this.StopProcessIndex; ii++) {
                outputbuffer[ii] = (rawData[ii] - memData[ii]);
            }
        }

        /// <summary>
        /// Same range rules as DataMemoryAdd, storing rawData[i] * memData[i].
        /// </summary>
        private void DataMemoryMultiply(List<FloatComplex> outputbuffer, List<FloatComplex> rawData, List<FloatComplex> memData) {
            for (int ii = this.StartProcessIndex; ii <= this.StopProcessIndex; ii++) {
                outputbuffer[ii] = rawData[ii] * memData[ii];
            }
        }

        /// <summary>
        /// Same range rules as DataMemoryAdd, storing rawData[i] / memData[i] with FloatComplex
        /// division.
        /// </summary>
        private void DataMemoryDivide(List<FloatComplex> outputbuffer, List<FloatComplex> rawData, List<FloatComplex> memData) {
            for (int ii = this.StartProcessIndex; ii <= this.StopProcessIndex; ii++) {
                outputbuffer[ii] = rawData[ii] / memData[ii];
            }
        }

        /// <summary>
        /// Shared element-wise kernels: stop is inclusive, so start 0 and stop 2 touch three
        /// points, and every list must have more than stop elements or List indexing throws. Points
        /// outside the range keep their old values; if start is greater than stop nothing is
        /// written.
        /// </summary>
        private void PerformAddition(List<FloatComplex> outputbuffer, List<FloatComplex> param1, List<FloatComplex> param2, int start, int stop) {
            for (int ii = start; ii <= stop; ii++) {
                outputbuffer[ii] = param1[ii] + param2[ii];
            }
        }

        private void PerformSubtraction(List<FloatComplex> outputbuffer, List<FloatComplex> param1, List<FloatComplex> param2, int start, int stop) {
            for (int ii = start; ii <= stop; ii++) {
                outputbuffer[ii] = param1[ii] - param2[ii];
            }
        }

        private void PerformMultiplication(List<FloatComplex> outputbuffer, List<FloatComplex> param1, List<FloatComplex> param2, int start, int stop) {
            for (int ii = start; ii <= stop; ii++) {
                outputbuffer[ii] = param1[ii] * param2[ii];
            }
        }

        private void PerformDivision(List<FloatComplex> outputbuffer, List<FloatComplex> param1, List<FloatComplex> param2, int start, int stop) {
            for (int ii = start; ii <= stop; ii++) {
                outputbuffer[ii] = param1[ii] / param2[ii];
            }
        }

        /// <summary>
        /// Combines two channel traces into the parent's InOutDataAfterMFGC over the processing
        /// range. Example: TRACE1 SUB TRACE2 with operand 2 set to MEM gives output[i] = trace1
        /// RAWDATA[i] - trace2 RAW_DATA_MEM[i].
        /// </summary>
        private void GenerateIntraTrace() {
            List<FloatComplex> output = this.parentTrace.InOutDataAfterMFGC;
            // Operands are looked up by the integer value of the TraceEnum and cast to Trace, so
            // an entry of another ITrace type throws InvalidCastException.
            ITrace tr1 = ChannelComponents.TraceCollection[(int)this.Operand1];
            ITrace tr2 = ChannelComponents.TraceCollection[(int)this.Operand2];
            List<FloatComplex> op1Raw = ((Trace)tr1).TraceBuffers[TraceDataBuffEnum.RAWDATA];
            List<FloatComplex> op2Raw = ((Trace)tr2).TraceBuffers[TraceDataBuffEnum.RAWDATA];
            int start = this.StartProcessIndex;
            int stop = this.StopProcessIndex;

            // RAW keeps the operand on its RAWDATA buffer; only MEM switches it to the
            // memory-result buffer filled by that trace's own PerformProcessing.
            if (this.Operand1DataType == IntraTraceDataUsageTypeEnum.MEM) {
                op1Raw = ((Trace)tr1).TraceBuffers[TraceDataBuffEnum.RAW_DATA_MEM];
            }
            if (this.Operand2DataType == IntraTraceDataUsageTypeEnum.MEM) {
                op2Raw = ((Trace)tr2).TraceBuffers[TraceDataBuffEnum.RAW_DATA_MEM];
            }

            switch (this.IntraTraceOperationType) {
                case MathOperationEnum.ADD:
                    PerformAddition(output, op1Raw, op2Raw, start, stop);
                    break;
                case MathOperationEnum.SUB:
                    PerformSubtraction(output, op1Raw, op2Raw, start, stop);
                    break;
                case MathOperationEnum.MUL:
                    PerformMultiplication(output, op1Raw, op2Raw, start, stop);
                    break;
                case MathOperationEnum.DIV:
                    PerformDivision(output, op1Raw, op2Raw, start, stop);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Variant used by the list-based PerformProcessing: RAW operands read each trace's
        /// DataBeforeRefPlane instead of RAWDATA, and the result goes into the caller's list over
        /// the caller's range.
        /// </summary>
        private void GenerateIntraTrace(List<FloatComplex> output, int start, int stop) {
            List<FloatComplex> out2 = output;
            ITrace tr1 = ChannelComponents.TraceCollection[(int)this.Operand1];
            ITrace tr2 = ChannelComponents.TraceCollection[(int)this.Operand2];
            List<FloatComplex> op1Raw = ((Trace)tr1).DataBeforeRefPlane;
            List<FloatComplex> op2Raw = ((Trace)tr2).DataBeforeRefPlane;

            if (this.Operand1DataType == IntraTraceDataUsageTypeEnum.MEM) {
                op1Raw = ((Trace)tr1).TraceBuffers[TraceDataBuffEnum.RAW_DATA_MEM];
            }
            if (this.Operand2DataType == IntraTraceDataUsageTypeEnum.MEM) {
                op2Raw = ((Trace)tr2).TraceBuffers[TraceDataBuffEnum.RAW_DATA_MEM];
            }

            switch (this.IntraTraceOperationType) {
                case MathOperationEnum.ADD:
                    PerformAddition(out2, op1Raw, op2Raw, start, stop);
                    break;
                case MathOperationEnum.SUB:
                    PerformSubtraction(out2, op1Raw, op2Raw, start, stop);
                    break;
                case MathOperationEnum.MUL:
                    PerformMultiplication(out2, op1Raw, op2Raw,  start, stop);
                    break;
                case MathOperationEnum.DIV:
                    PerformDivision(out2, op1Raw, op2Raw, start, stop);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Writes op1RawData[i] + op2RawData[i] into rawData over the inclusive start to stop
        /// range.
        /// </summary>
        private void IntraTraceAdd(List<FloatComplex> rawData, List<FloatComplex> op1RawData, List<FloatComplex> op2RawData, int start ,int stop) {
            for (int ii = start; ii <= stop; ii++) {
                rawData[ii] = op1RawData[ii] + op2RawData[ii];
            }
        }

        /// <summary>
        /// Writes op1RawData[i] - op2RawData[i] into rawData over the inclusive start to stop
        /// range.
        /// </summary>
        private void IntraTraceSubtract(List<FloatComplex> rawData, List<FloatComplex> op1RawData, List<FloatComplex> op2RawData, int start, int stop) {
            for (int ii = start; ii <= stop; ii++) {
                rawData[ii] = op1RawData[ii] - op2RawData[ii];
            }
        }

        /// <summary>
        /// Writes op1RawData[i] * op2RawData[i] into rawData over the inclusive start to stop
        /// range.
        /// </summary>
        private void IntraTraceMultiply(List<FloatComplex> rawData, List<FloatComplex> op1RawData, List<FloatComplex> op2RawData, int start, int stop) {
            for (int ii = start; ii <= stop; ii++) {
                rawData[ii] = op1RawData[ii] * op2RawData[ii];
            }
        }

        /// <summary>
        /// Writes op1RawData[i] / op2RawData[i] into rawData over the inclusive start to stop
        /// range.
        /// </summary>
        private void IntraTraceDivide(List<FloatComplex> rawData, List<FloatComplex> op1RawData, List<FloatComplex> op2RawData, int start, int stop) {
            for (int ii = start; ii <= stop; ii++) {
                rawData[ii] = op1RawData[ii] / op2RawData[ii];
            }
        }

        /// <summary>
        /// Run just before each intra-trace computation: an operand set to MEM whose trace is not
        /// in MEM_R_DATA is switched back to RAW through the field. That raises the data-type event
        /// but queues no reprocessing, and the current pass then reads that trace's normal data.
        /// </summary>
        private void CheckAppropriateTraceBuff() {
            ITrace tr1 = ChannelComponents.TraceCollection[(int)operand1];
            ITrace tr2 = ChannelComponents.TraceCollection[(int)operand2];
            //check is data mem is on
            if (operand1Type == IntraTraceDataUsageTypeEnum.MEM && tr1.ViewTraceMode != ViewTraceEnum.MEM_R_DATA) {
                operand1Type = IntraTraceDataUsageTypeEnum.RAW;
                if (this.Operand1DataTypeChangedEvent != null)
                    this.Operand1DataTypeChangedEvent(this, new ThreeParamEventArgs<IntraTraceDataUsageTypeEnum>(this.operand1Type, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
            }

            if (operand2Type == IntraTraceDataUsageTypeEnum.MEM && tr2.ViewTraceMode != ViewTraceEnum.MEM_R_DATA) {
                operand2Type = IntraTraceDataUsageTypeEnum.RAW;
                if (this.Operand2DataTypeChangedEvent != null)
                    this.Operand2DataTypeChangedEvent(this, new ThreeParamEventArgs<IntraTraceDataUsageTypeEnum>(this.operand2Type, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
            }
        }

        /// <summary>
        /// Picks FIRSTDELAY only for a first-order group delay graph; every other combination reads
        /// EXTDATA.
        /// </summary>
        private TraceDataBuffEnum GetAppropriateBuffer() {
            TraceDataBuffEnum buffToReadFrom = TraceDataBuffEnum.EXTDATA;
            if (this.parentTrace.GroupDelayOrder == GroupDelayOrderTypeEnum.FIRST && this.parentTrace.GraphType == GraphTypeEnum.GROUPDELAY) {
                buffToReadFrom = TraceDataBuffEnum.FIRSTDELAY;
            }
            return buffToReadFrom;
        }

        /// <summary>
        /// Fills RAWDATA from the chosen buffer, applies the memory stage when MEM_R_DATA is shown,
        /// fills RAW_DATA_MEM from the chosen buffer, then applies the intra-trace stage when it is
        /// on. Does nothing when ProcessingParams is null. Exceptions are logged and not rethrown,
        /// so a failed pass leaves buffers partly written.
        /// </summary>
        public override void PerformProcessing() {
            if (this.ProcessingParams != null) {
                // The range is read inside the lock so it matches the settings in force for this
                // whole pass.
                lock (this.processingParams.SynchObject) {
                    try {
                        int start = this.StartProcessIndex;
                        int stop = this.StopProcessIndex;

                        // The chosen buffer is passed first and RAWDATA second, with the
                        // simulation-mode flag; RAWDATA must be filled before the memory stage
                        // reads it.
                        parentTrace.TraceBuffers.CopyFromTo(GetAppropriateBuffer(), TraceDataBuffEnum.RAWDATA, start, stop, SysCtrl.IsSimulationMode);
                        // The memory stage writes EXTDATA while the parent's memory buffer is
                        // locked, so it must run before the second copy below.
                        if (this.ViewTraceMode == ViewTraceEnum.MEM_R_DATA) {
                            lock (this.parentTrace.MemoryInOutBuf) {
                                this.GenerateDataMemoryOperation();
                            }
                        }

                        // Runs after the memory stage, so when the chosen buffer is EXTDATA,
                        // RAW_DATA_MEM receives the memory-math result that other traces read as
                        // their MEM operand.
                        parentTrace.TraceBuffers.CopyFromTo(GetAppropriateBuffer(), TraceDataBuffEnum.RAW_DATA_MEM, start, stop, SysCtrl.IsSimulationMode);
                        if (this.IntraTraceIsOn) {
                            this.CheckAppropriateTraceBuff();
                            this.GenerateIntraTrace();
                        }
                    }
                    catch (Exception e) {
                        MtELWrapper.WriteErrorToEventLog("Error in TraceMathOperation." , e);
                    }
                }
            }
        }

        /// <summary>
        /// List-based pass with no try block, so exceptions reach the caller, and with no lock on
        /// the memory buffer. The memory stage works in place on input, or on the parent's memory
        /// buffer, before the intra-trace stage overwrites input over the same range.
        /// </summary>
        internal void PerformProcessing(List<FloatComplex> input, int start , int stop) {
            if (this.ProcessingParams != null) {
                lock (this.processingParams.SynchObject) {
                    if (this.ViewTraceMode == ViewTraceEnum.MEM_R_DATA) {
                        // When the parent asks to regenerate its memory trace and save trace math
                        // with it, the whole parent memory buffer is recomputed in place instead
                        // of input, leaving input untouched by this stage.
                        if (this.parentTrace.RegenerateMemoryTrace && parentTrace.TraceMathSaveWithMemoryTrace) {
                            List<FloatComplex> data = this.parentTrace.MemoryInOutBuf;
                            int startIndex = 0;
                            // Covers every element, 0 to Count - 1; an empty buffer gives stop -1,
                            // so the loop does not run.
                            int stopIndex = data.Count - 1;
                            this.GenerateDataMemoryOperation(data, data, startIndex, stopIndex);
                        }
                        else {
                            this.GenerateDataMemoryOperation(input, input, start, stop);
                        }
                    }

                    // Same fallback to RAW as the parameterless pass, then the result is written
                    // into input between start and stop.
                    if (this.IntraTraceIsOn) {
                        this.CheckAppropriateTraceBuff();
                        this.GenerateIntraTrace(input, start, stop);
                    }
                }
            }
        }
        #endregion
    }
}
