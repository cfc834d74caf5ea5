namespace VallaLio.Impl
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Runtime.Serialization;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Text;
    using CenterSpace.NMath.Core;
    using ObneTec;
    using VallaLio.Impl.ActionClass;
    using VallaLio.Impl.PostProcessing;
    using VNAException = ObneTec.VNAException;

    /// <summary>
    /// Represents trace.
    /// </summary>
    [Serializable]
    internal class Trace : ITrace, ISerializable, IIParentTrace, IDisposable
    {

        #region IDisposable Members

        /// <summary>
        /// Marks that Dispose(bool) has already run; later calls skip the release branch, so the
        /// scaling object is disposed at most once through this path.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Runs the managed cleanup and then suppresses finalization, so the ~Trace finalizer will
        /// not later call Dispose(false) for this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// disposing is true only when called from Dispose(); the finalizer passes false so managed
        /// objects, which may already be finalized, are left alone. The release step casts Scaling
        /// to the concrete Scaling class, so an explicitly disposed trace must hold a non-null
        /// value of that type.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // dispose managed resources
                    ((Scaling)this.Scaling).Dispose();
                }
            }
            // Set after either path, so any second call does nothing.
            disposed = true;
        }

        /// <summary>
        /// Runs only for instances that were never disposed explicitly; it passes false, so the
        /// only effect is setting the flag.
        /// </summary>
        ~Trace()
        {
            Dispose(false);
        }
        #endregion
        
        
        #region Events and Delegate

        /// <summary>
        /// The event backing fields are NonSerialized so subscribers are not written out with the
        /// trace; after deserialization they start empty and listeners must subscribe again.
        /// </summary>
        [NonSerialized]
        private EventHandler<ThreeParamEventArgs<MTEnum.GraphTypeEnum>> _GraphTypeChange;
        [NonSerialized]
        private EventHandler<ThreeParamEventArgs<MTEnum.ResponseEnum>> _ResponseChange;
        [NonSerialized]
        private EventHandler<ThreeParamEventArgs<System.Drawing.Color>> _TraceColorChange;
        [NonSerialized]
        private EventHandler<ThreeParamEventArgs<MTEnum.ViewTraceEnum>> _ViewTraceModeChange;
        [NonSerialized]
        private EventHandler<ThreeParamEventArgs<bool>> _MemoryTraceAvailableChange;
        [NonSerialized]
        private EventHandler<ThreeParamEventArgs<float>> _TraceImpedanceChange;
        [NonSerialized]
        private EventHandler<ThreeParamEventArgs<bool>> _TraceMathAvailableChange;
        [NonSerialized]
        private EventHandler _UpdateMixedModePort;
        [NonSerialized]
        private EventHandler<ThreeParamEventArgs<float>> _TraceImpedanceReactiveChange;

        #region ITrace Members

        /// <summary>
        /// The accessors are marked Synchronized, so they lock this instance while combining or
        /// removing delegates and concurrent subscriptions do not lose handlers. Raised from the
        /// finally block of the GraphType setter on every assignment, including an unchanged or
        /// rejected value.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<MTEnum.GraphTypeEnum>> GraphTypeEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _GraphTypeChange += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _GraphTypeChange -= value; }
        }

        /// <summary>
        /// Raised at the end of SetResponseInternal whenever the requested response differs from
        /// the current one or is Mixed.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<MTEnum.ResponseEnum>> ResponseEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _ResponseChange += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _ResponseChange -= value; }
        }

        /// <summary>
        /// Raised by the Color setter on every assignment, even when the color is unchanged.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<System.Drawing.Color>> TraceColorChangeEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _TraceColorChange += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _TraceColorChange -= value; }
        }

        /// <summary>
        /// Raised from the finally block of the ViewTraceMode setter, so listeners are told the
        /// mode in effect even when a requested mode was rejected.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<MTEnum.ViewTraceEnum>> ViewTraceModeChangeEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _ViewTraceModeChange += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _ViewTraceModeChange -= value; }
        }

        /// <summary>
        /// Raised by the MemoryTraceAvailable setter on each assignment, before any fallback of the
        /// view mode.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<bool>> MemoryTraceAvailableChangeEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _MemoryTraceAvailableChange += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _MemoryTraceAvailableChange -= value; }
        }

        /// <summary>
        /// Raised by the TraceImpedance setter with the new real part.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<float>> TraceImpedanceChangeEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _TraceImpedanceChange += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _TraceImpedanceChange -= value; }
        }

        /// <summary>
        /// Raised only by the MemoryFormattedRecalled setter, carrying the recomputed
        /// TraceMathAvailable value.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<bool>> TraceMathAvailableChangeEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _TraceMathAvailableChange += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _TraceMathAvailableChange -= value; }
        }

        /// <summary>
        /// Raised by FireUpdateMixedModePortEvent with null event arguments, so handlers must not
        /// read their second parameter.
        /// </summary>
        public event EventHandler UpdateMixedModePortEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _UpdateMixedModePort += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _UpdateMixedModePort -= value; }
        }

        /// <summary>
        /// Raised by the TraceImpedanceReactiveTerm setter with the new imaginary part.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<float>> TraceImpedanceReactiveChangeEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _TraceImpedanceReactiveChange += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _TraceImpedanceReactiveChange -= value; }
        }
        #endregion
        #endregion

        #region Variables

        #region post process objects
        /// <summary>
        /// These blocks are held through interfaces, but SetToDefault, InitializeFromClone and
        /// several setters cast them to the concrete PostProcessing classes, so only those
        /// implementations work at run time.
        /// </summary>
        private ObneTec.PostProcessing.ISmoothing smoothing;
        private ObneTec.PostProcessing.IGroupDelay groupDelay;
        private ObneTec.PostProcessing.ITimeDomain timeDomain;
        #endregion
        /// <summary>
        /// Backing field of GraphType; the deserialization constructor writes it directly, without
        /// the setter's side effects.
        /// </summary>
        private MTEnum.GraphTypeEnum graphType;
        private bool isActive;
        private bool isDisplay;
        /// <summary>
        /// Assigned only through the internal MarkerCollection setter; this class never creates it.
        /// </summary>
        private IMarkerCollection markerCollection;
        private ObneTec.PostProcessing.IGainCompression gainCompression;
        private ObneTec.PostProcessing.IMFGC mfgc;
        private IScaling scaling;
        private System.Drawing.Color traceColor;
        /// <summary>
        /// Owns the ProcessingList that SetTraceProcessingList clears and links again.
        /// </summary>
        private PostProcessing.PostProcessingController tracePostProcessingController;
        private MTEnum.TraceEnum traceNum;
        private IResponse response;
        private ITraceResponseCollection responseCollection;
        private ILimitController limitController;
        private IIActionClass actionClass;
        /// <summary>
        /// The GraphType setter points its FinalData at one of the two finalDataBuffers entries;
        /// FinalData, MemoryData and GateData of this trace all read through it.
        /// </summary>
        private PostProcessing.GraphTypeConversion graphTypeConversion;
        private bool displayAnnotation;
        /// <summary>
        /// Index 0 holds buffer A and index 1 holds buffer B; code reaches them by position, so the
        /// order set in the constructor must be kept.
        /// </summary>
        private List<IFinalData> finalDataBuffers;
        /// <summary>
        /// Holds one memory entry, created for buffer A.
        /// </summary>
        private List<IFinalData> memoryDataBuffers;
        /// <summary>
        /// Holds one gate entry; ConfigureDataBuffSize resizes index 0 only.
        /// </summary>
        private List<IFinalData> gateDataBuffers;
        /// <summary>
        /// Tells which of A or B the graph conversion block currently writes into; it flips on each
        /// graph type change.
        /// </summary>
        private MTEnum.TraceBuffEnum currentBuffId;
        /// <summary>
        /// Snapshot of the live MemoryInOut list, used for serialization and cloning; it is a
        /// separate list from MemoryBuffers and only ConfigureMemoryBuffForSerialization brings it
        /// up to date from the live data.
        /// </summary>
        private List<FloatComplex> memoryInOutBuf;
        /// <summary>
        /// Snapshot of the live raw memory list, kept the same way as memoryInOutBuf.
        /// </summary>
        private List<FloatComplex> saveMemoryRawBuf;
        /// <summary>
        /// The DataBeforeRefPlane getter fills this lazily while it is still null.
        /// </summary>
        private List<FloatComplex> dataBeforeRefPlane;

        /// <summary>
        /// Block placed before trace math in the S-parameter chains that SetTraceProcessingList
        /// builds.
        /// </summary>
        private PostProcessing.GetDataBeforeMemMath dataBeforeTraceMathBlock;
        /// <summary>
        /// First block of every chain that SetTraceProcessingList builds; queueing it runs the
        /// whole chain again.
        /// </summary>
        private PostProcessing.StartTracePostProcessingBlock tracePostProcessingStartBlock;
        /// <summary>
        /// Live data lists per processing stage, reached by TraceDataBuffEnum index, such as
        /// Acquired, PostGainProcessing and DataAfterComplexMath.
        /// </summary>
        private TraceDataBuff traceBuffers;
        /// <summary>
        /// Live memory lists per TraceMemoryBuffEnum, holding the raw memory and the memory in/out
        /// data.
        /// </summary>
        private TraceMemoryBuff memoryBuffers;
        private string traceName;
        private MTEnum.ViewTraceEnum viewTraceMode;
        private ObneTec.PostProcessing.ITraceConversion traceConversion;
        /// <summary>
        /// Backing field of MemoryTraceAvailable; several methods write it directly, which skips
        /// the property's event and its view-mode fallback.
        /// </summary>
        private bool memoryTraceAvailable;
        private PostProcessing.TraceMathOperation mathOperation;
        /// <summary>
        /// The GraphType setter sets this when a time-domain gate is shown, marking the gate values
        /// for recalculation.
        /// </summary>
        private bool calcTDGate;

        #region Helper
        /// <summary>
        /// Created in the constructor and recreated on demand by Helper, because the
        /// deserialization constructor does not set it; saving and recalling data files go through
        /// it.
        /// </summary>
        private TraceHelper helper;
        #endregion helper

        /// <summary>
        /// True after SetMemoryFinalData loads formatted memory data; while it is set,
        /// GetObjectData clears memoryTraceAvailable, so that memory is not stored as available.
        /// Raw stores and SetMemoryRawData reset it.
        /// </summary>
        private bool finalDataRecall;
        /// <summary>
        /// Request to rebuild the memory trace, set by the store and recall methods; the getter
        /// hides it while ActionClass.WaitForRegeneratePC is true.
        /// </summary>
        private bool regenerateMemoryTrace;
        /// <summary>
        /// StoreDataMemMathToMemory sets this to true; no method in this class sets it back.
        /// </summary>
        private bool traceMathSaveWithMemoryTrace;
        /// <summary>
        /// True while memory holds formatted values rather than raw data; such memory cannot feed
        /// trace math and is valid only for the graph type recorded next to it.
        /// </summary>
        private bool memoryFormattedRecalled;
        /// <summary>
        /// Graph type in effect when formatted memory was loaded; GraphType and ValidateTraceView
        /// drop the memory when the trace is shown in another type.
        /// </summary>
        private MTEnum.GraphTypeEnum memoryFormattedRecalledGraphType;
        /// <summary>
        /// Set true once raw memory is loaded through SetMemoryRawData; the constructor and
        /// InitializeFromClone set it back to false.
        /// </summary>
        private bool doNotOverrideRawMemory;

        // Properties for serialization
        private bool timeDomainOptions;

        /// <summary>
        /// Measurement point count, starting at 601; the final-data and gate buffers follow
        /// displayNumPoints instead.
        /// </summary>
        private int numPoints = 601;
        /// <summary>
        /// Point count that ConfigureDataBuffSize gives the final-data and gate buffers.
        /// </summary>
        private int displayNumPoints = 401;

        // Trace impedance related
        private FloatComplex traceImpedanceComplex = new FloatComplex(50.0, 0.0);

        // GroupDelay Operation
        private MTEnum.GroupDelayOrderTypeEnum groupDelayOrder = MTEnum.GroupDelayOrderTypeEnum.FilterOrder;

        /// <summary>
        /// Model given to the constructor and passed on to TraceDataBuff; the rest of this class
        /// reads the model from SysCtrl instead.
        /// </summary>
        private MTEnum.NIVNAModel m_NIVNAModel = MTEnum.NIVNAModel.Unknown;
        #endregion

        #region Constructors

        /// <summary>
        /// The GraphType setter sets this when group delay or smoothing is involved while the
        /// channel hold function is Read; while it is true, graph type changes queue the whole
        /// chain from the start block. Only SpecialGrpDelayAndHold can clear it.
        /// </summary>
        private bool spcGrpDelayAndHold;

        /// <summary>
        /// Builds only the buffers, the color and the helper. The response collection, scaling,
        /// processing blocks, limit controller and ActionClass stay null until their setters assign
        /// them, and members such as SetToDefault and GraphType dereference them.
        /// </summary>
        public Trace(MTEnum.TraceEnum num, MTEnum.NIVNAModel enumNIVNAModel)
        {
            this.m_NIVNAModel = enumNIVNAModel;
            this.traceNum = num;
            // The default name is the enum member's text, e.g. Trace1 for TraceEnum.Trace1;
            // SetToDefault restores the same text.
            this.traceName = num.ToString();

            // Default Value finalDataBuffers to be created in DataCtrl
            this.finalDataBuffers = new List<IFinalData>();
            // These are the two final-data buffers that the GraphType setter alternates between.
            IFinalData tempA = new FinalData(MTEnum.TraceBuffEnum.A);
            IFinalData tempB = new FinalData(MTEnum.TraceBuffEnum.B);
            this.finalDataBuffers.Add(tempA);
            this.finalDataBuffers.Add(tempB);

            #region configure buffer interface

            // Buffer A is current at start, so the first graph type change moves the graph
            // conversion block to B.
            this.currentBuffId = MTEnum.TraceBuffEnum.A;

            this.memoryDataBuffers = new List<IFinalData>();

            // The memory and gate lists each hold one MemoryData tagged A; ConfigureDataBuffSize
            // keeps the gate entry at the display point count.
            IFinalData tempMemory = new MemoryData(MTEnum.TraceBuffEnum.A);
            this.memoryDataBuffers.Add(tempMemory);

            this.gateDataBuffers = new List<IFinalData>();
            IFinalData tempGate = new MemoryData(MTEnum.TraceBuffEnum.A);
            this.gateDataBuffers.Add(tempGate);

            // initialize
            this.traceBuffers = new TraceDataBuff(201, m_NIVNAModel);
            // The memory lists start with no points, so MemoryRawBuf.Count is 0 and
            // UnformatttedMemoryDataAvailable stays false until ConfigureMemoryInOutBuffSize sizes
            // them.
            this.memoryBuffers = new TraceMemoryBuff(0);

            #endregion

            // Default color
            this.traceColor = IntMTConstants.TraceColor[(int)num];

            this.Helper = new TraceHelper(this);
            this.doNotOverrideRawMemory = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Trace"/> class.
        /// </summary>
        /// <param name="info">Serialization information.</param>
        /// <param name="context">Streaming context.</param>
        /// <exception cref="exception"> SerializationException  </exception>
        private Trace(SerializationInfo info, StreamingContext context)
        {
            // Restores only the fields listed below. The buffers, final-data lists, helper and
            // ActionClass that the public constructor creates are not set here, so the trace must
            // be wired again before use. Field initializers still run, so numPoints starts at 601
            // and the impedance at 50+0j. A missing required key throws; the failure is logged and
            // rethrown.
            try
            {
                #region Serialization
                this.displayAnnotation = (bool)info.GetValue("DisplayAnnotation", typeof(bool));
                this.graphType = (MTEnum.GraphTypeEnum)info.GetValue("GraphType", typeof(MTEnum.GraphTypeEnum));
                this.traceNum = (MTEnum.TraceEnum)info.GetValue("TraceNum", typeof(MTEnum.TraceEnum));
                // The response and the collection are read as their concrete Response and
                // TraceResponseCollection types.
                this.response = (IResponse)info.GetValue("response", typeof(Response));
                this.responseCollection = (ITraceResponseCollection)info.GetValue("ResponseCollection", typeof(TraceResponseCollection));
                this.traceName = (string)info.GetValue("TraceName", typeof(string));
                this.memoryTraceAvailable = info.GetBoolean("MemoryTraceAvailable");
                this.viewTraceMode = (MTEnum.ViewTraceEnum)info.GetValue("ViewTraceMode", typeof(MTEnum.ViewTraceEnum));
                this.scaling = (IScaling)info.GetValue("Scaling", typeof(IScaling));
                // Restores only the snapshot list. Within this class, InitializeFromClone is the
                // method that copies a snapshot into live buffers, reading it from its clone
                // argument.
                this.memoryInOutBuf = (List<FloatComplex>)info.GetValue("MemoryInOut", typeof(List<FloatComplex>));
                this.traceConversion = (ObneTec.PostProcessing.ITraceConversion)info.GetValue("TraceConversion", typeof(ObneTec.PostProcessing.ITraceConversion));
                this.mathOperation = (PostProcessing.TraceMathOperation)info.GetValue("MathOperation", typeof(PostProcessing.TraceMathOperation));
                this.timeDomain = (ObneTec.PostProcessing.ITimeDomain)info.GetValue("TimeDomain", typeof(ObneTec.PostProcessing.ITimeDomain));
                this.smoothing = (ObneTec.PostProcessing.ISmoothing)info.GetValue("Smoothing", typeof(ObneTec.PostProcessing.ISmoothing));
                this.gainCompression = (ObneTec.PostProcessing.IGainCompression)info.GetValue("GainCompression", typeof(ObneTec.PostProcessing.IGainCompression));
                this.groupDelay = (ObneTec.PostProcessing.IGroupDelay)info.GetValue("GroupDelay", typeof(ObneTec.PostProcessing.IGroupDelay));

                // Each optional key gets its own try block; a stream without that key leaves the
                // field at its default, null or false, instead of failing the whole load.
                try
                {
                    this.saveMemoryRawBuf = (List<FloatComplex>)info.GetValue("SavedMemoryRawBuff", typeof(List<FloatComplex>));
                }
                catch (Exception)
                {
                }

                try
                {
                    this.mfgc = (ObneTec.PostProcessing.IMFGC)info.GetValue("MFGC", typeof(ObneTec.PostProcessing.IMFGC));
                }
                catch (Exception)
                {
                }

                // The complex impedance key is tried first. If it is absent, a single TraceImped
                // value replaces only the real part and the imaginary part stays 0 from the
                // initializer; if both keys are absent the impedance stays 50+0j.
                try
                {
                    this.traceImpedanceComplex = (FloatComplex)info.GetValue("TraceImpedanceComplex", typeof(FloatComplex));
                }
                catch (Exception)
                {
                    try
                    {
                        this.traceImpedanceComplex.Real = info.GetSingle("TraceImped");
                    }
                    catch (Exception)
                    {
                    }
                }
                try
                {
                    // Saved option flag, used by TimeDomain and TimeDomainOptionsAvailable when no
                    // system control can be reached, as is the case right after deserialization.
                    this.timeDomainOptions = info.GetBoolean("TimeDomainOptionsAvailable");
                }
                catch (Exception)
                {
                }

                #endregion
            }
            catch (Exception e)
            {
                // A failure on a required key is logged here and rethrown to the formatter.
                MtELWrapper.WriteErrorToEventLog("Error in Deserialization of Trace", e);
                throw e;
            }
        }
        
        #endregion

        #region Memory state

        internal bool DoNotOverrideRawMemory
        {
            get { return this.doNotOverrideRawMemory; }
            set { this.doNotOverrideRawMemory = value; }
        }

        public MTEnum.GraphTypeEnum MemoryFormattedRecalledGraphType
        {
            get { return this.memoryFormattedRecalledGraphType; }
            set { this.memoryFormattedRecalledGraphType = value; }
        }

        /// <summary>
        /// Every assignment, even of the same value, raises TraceMathAvailableChangeEvent with the
        /// recomputed TraceMathAvailable; when a handler is attached, ActionClass must be set,
        /// because its channel number and application name go into the event arguments.
        /// </summary>
        public bool MemoryFormattedRecalled
        {
            get { return this.memoryFormattedRecalled; }
            set
            {
                this.memoryFormattedRecalled = value;

                if (this._TraceMathAvailableChange != null)
                {
                    this._TraceMathAvailableChange(this, new ThreeParamEventArgs<bool>(this.TraceMathAvailable, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
            }
        }

        public bool TraceMathSaveWithMemoryTrace
        {
            get { return this.traceMathSaveWithMemoryTrace; }
            set { this.traceMathSaveWithMemoryTrace = value; }
        }

        /// <summary>
        /// The getter reports false while ActionClass.WaitForRegeneratePC is true but keeps the
        /// stored request, so the request shows again once that wait ends. ActionClass must be set.
        /// </summary>
        public bool RegenerateMemoryTrace
        {
            get
            {
                bool regenerate = this.regenerateMemoryTrace;
                if (this.ActionClass.WaitForRegeneratePC)
                {
                    regenerate = false;
                }
                return regenerate;
            }
            set { this.regenerateMemoryTrace = value; }
        }

        /// <summary>
        /// Recreates the helper when it is null, which covers deserialized traces whose constructor
        /// never built one.
        /// </summary>
        internal TraceHelper Helper
        {
            get
            {
                if (this.helper == null)
                {
                    this.helper = new TraceHelper(this);
                }
                return this.helper;
            }
            set { this.helper = value; }
        }

        /// <summary>
        /// Same object that TraceMath and IntraTrace expose through other interfaces.
        /// </summary>
        internal PostProcessing.TraceMathOperation MathOperation
        {
            get { return this.mathOperation; }
            set { this.mathOperation = value; }
        }
        #endregion

        #region ISerializable Members

        /// <summary>
        /// Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> to populate with data.</param>
        /// <param name="context">The destination (see <see cref="T:System.Runtime.Serialization.StreamingContext"></see>) for this serialization.</param>
        /// <exception cref="exception"> SerializationException </exception>.
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writing the stream also changes the live trace: formatted memory is dropped, the
            // snapshots are refreshed and memory can be marked unavailable, all through direct
            // field writes that raise no events.
            try
            {
                #region trace serialization
                info.AddValue("DisplayAnnotation", this.DisplayAnnotation);
                info.AddValue("GraphType", this.GraphType);
                info.AddValue("IsActive", this.isActive);
                info.AddValue("TraceNum", this.traceNum);
                info.AddValue("response", this.response);
                info.AddValue("ResponseCollection", this.responseCollection);
                info.AddValue("TraceName", this.traceName);
                info.AddValue("Scaling", this.scaling);

                // Formatted memory is not kept across serialization: both flags are cleared and,
                // if the current view needs memory, the view falls back to Active before it is
                // written.
                if (this.memoryTraceAvailable && this.memoryFormattedRecalled)
                {
                    this.memoryFormattedRecalled = false;
                    this.memoryTraceAvailable = false;

                    if (this.RequireMemoryTrace(this.viewTraceMode))
                    {
                        this.viewTraceMode = MTEnum.ViewTraceEnum.Active;
                    }
                }

                // Copies the live memory lists into the snapshot fields, so the MemoryInOut entry
                // written next holds current data.
                this.ConfigureMemoryBuffForSerialization();
                info.AddValue("MemoryInOut", this.memoryInOutBuf);

                // After a formatted-data recall, memory is written as unavailable, and the live
                // flag stays false afterwards.
                if (this.finalDataRecall)
                {
                    this.memoryTraceAvailable = false;
                }
                // Written after the fallbacks above, so the stream holds the adjusted view mode
                // and memory flag.
                info.AddValue("ViewTraceMode", this.viewTraceMode);
                info.AddValue("MemoryTraceAvailable", this.memoryTraceAvailable);
                info.AddValue("TraceConversion", this.traceConversion);

                info.AddValue("MathOperation", this.mathOperation);
                info.AddValue("TimeDomain", this.timeDomain);

                info.AddValue("Smoothing", this.smoothing);
                info.AddValue("GainCompression", this.gainCompression);
                info.AddValue("GroupDelay", this.groupDelay);

                // Optional entries are added in their own try blocks so a failure there does not
                // stop the rest; the deserialization constructor reads them back the same tolerant
                // way.
                try
                {
                    info.AddValue("SavedMemoryRawBuff", this.saveMemoryRawBuf);
                }
                catch (Exception)
                {
                }

                try
                {
                    info.AddValue("MFGC", this.mfgc);
                }
                catch (Exception)
                {
                }

                try
                {
                    info.AddValue("TraceImpedanceComplex", this.traceImpedanceComplex);
                }
                catch (Exception)
                {
                }

                try
                {
                    // Writes the property value rather than the raw timeDomainOptions field; when
                    // system control can be reached, that value depends on the option and on the
                    // time-domain object.
                    info.AddValue("TimeDomainOptionsAvailable", this.TimeDomainOptionsAvailable);
                }
                catch (Exception)
                {
                }

                #endregion
            }
            catch (Exception e)
            {
                // A failure on any required entry is logged and rethrown.
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of Trace", e);
                throw e;
            }
        }
        #endregion

        #region ITrace Members
        /// <summary>
        /// Initialize from a clone.
        /// </summary>
        /// <param name="clone"> cloned trace </param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal void InitializeFromClone(ITrace clone)
        {
            // Holds the most recent failure. Each section below runs in its own try block, so
            // later sections still run; the last recorded exception is rethrown at the end and
            // logged once more by the outer catch, while earlier failures are only logged.
            Exception finalE = null;

            try
            {
                try // first exception block
                {
                    // Response
                    MTEnum.ResponseEnum responseName = ((IResponseSetting)clone.Response).ParamName;

                    // Outside initialization this aborts the channel's post-processing and waits
                    // for it when the response actually changes or is Mixed.
                    this.SetResponse(responseName);

                    // user define
                    try
                    {
                        ((IResponseSetting)this.UserDefine).DrivingPort = ((IResponseSetting)clone.UserDefine).DrivingPort;
                        ((IResponseSetting)this.UserDefine).Denominator= ((IResponseSetting)clone.UserDefine).Denominator;
                        ((IResponseSetting)this.UserDefine).Numerator = ((IResponseSetting)clone.UserDefine).Numerator;
                    }
                    catch (VNAException.VNAArgumentException)
                    { }

                    // Clearing the formatted flag raises TraceMathAvailableChangeEvent.
                    this.MemoryFormattedRecalled = false;
                    this.DoNotOverrideRawMemory = false;
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught when trying to initializeFromClone trace response related items for ." + this.traceNum.ToString(), ex);
                    finalE = ex;
                }

                // Display Annotation
                this.displayAnnotation = clone.DisplayAnnotation;

                try // custom exception handling
                {
                    ((Scaling)this.Scaling).InitializeFromClone(clone.Scaling);
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught when trying to initializeFromClone trace scaling related items for ." + this.traceNum.ToString(), ex);
                    finalE = ex;
                }

                try // custom exception handling
                {
                    // The clone must be a concrete Trace; otherwise the cast throws and this
                    // section is recorded as failed.
                    this.mathOperation.InitializeFromClone(((Trace)clone).MathOperation);
                    // This field now refers to the same snapshot list object as the clone's field,
                    // not a copy of it.
                    this.memoryInOutBuf = ((Trace)clone).SavedMemoryInOutBuf;

                    // assign memory inout buffer to beginning StartPoint
                    this.MathOperation.MemoryInOutBuf = this.MemoryInOutBuf;
                    // The math operation and graph conversion blocks receive this trace's live
                    // MemoryInOut list from MemoryBuffers, which is a different list from the
                    // snapshot just taken.
                    this.GraphTypeConversion.MemoryInOutBuf = this.MemoryInOutBuf;

                    // Written to the field directly, so no availability event fires and the view
                    // mode is not adjusted here.
                    this.memoryTraceAvailable = clone.MemoryTraceAvailable;
                    if (this.memoryTraceAvailable)
                    {
                        // Sizes the memory final data and the live memory lists to the snapshot's
                        // count first, so the copy below works on equal-length lists; e.g. a
                        // 201-point snapshot resizes both to 201.
                        this.MemoryData.NumPoints = this.memoryInOutBuf.Count;

                        this.ConfigureMemoryInOutBuffSize(this.memoryInOutBuf.Count);
                        // assign memory trace if there is memory
                        ActionHelper.CopyList<FloatComplex>(this.MemoryInOutBuf, this.memoryInOutBuf);
                    }

                    // Goes through the setter, which throws if the clone's view needs memory this
                    // trace does not have; this section's catch records that failure.
                    this.ViewTraceMode = clone.ViewTraceMode;

                    // Any failure while restoring the raw snapshot is ignored.
                    try
                    {
                        if (this.memoryTraceAvailable)
                        {
                            // Takes the clone's raw snapshot list by reference as well, then
                            // copies it into the live raw list.
                            this.saveMemoryRawBuf = ((Trace)clone).SavedMemoryRawBuf;
                            ActionHelper.CopyList<FloatComplex>(this.MemoryRawBuf, this.saveMemoryRawBuf);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught when trying to initializeFromClone trace mathoperation related items for ." + this.traceNum.ToString(), ex);
                    finalE = ex;
                }

                // The GraphType setter is outside any inner try block, so if it rejects the type,
                // for example group delay while time domain is applied, the exception goes
                // straight to the outer catch and the time-domain, smoothing and group delay
                // sections below are skipped.
                this.GraphType = clone.GraphType;
                this.TraceName = clone.TraceName;

                // Copied by a direct field write, so no impedance event fires and the time-domain
                // reflection coefficient is not recomputed.
                this.traceImpedanceComplex = clone.TraceImpedanceComplex;

                try // custom exception handling
                {
                    // Time-domain settings are copied only when this trace has the option; if the
                    // clone lacks it, this trace's time domain is reset to defaults instead.
                    if (this.TimeDomainOptionsAvailable)
                    {
                        if (clone.TimeDomainOptionsAvailable)
                        {
                            ((PostProcessing.TimeDomain)this.timeDomain).InitializeFromClone(clone.TimeDomain);
                        }
                        else
                        {
                            ((PostProcessing.TimeDomain)this.timeDomain).SetToDefault();
                        }
                    }
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught when trying to initializeFromClone trace timedomain related items for ." + this.traceNum.ToString(), ex);
                    finalE = ex;
                }

                try // custom exception handling
                {
                    ((PostProcessing.Smoothing)this.smoothing).InitializeFromClone(clone.Smoothing);
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught when trying to initializeFromClone trace smoothing related items for ." + this.traceNum.ToString(), ex);
                    finalE = ex;
                }

                try // custom exception handling
                {
                    ((PostProcessing.GroupDelay)this.groupDelay).InitializeFromClone(clone.GroupDelay);
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught when trying to initializeFromClone trace groupDelay related items for ." + this.traceNum.ToString(), ex);
                    finalE = ex;
                }

                // Rethrows the last section failure, after every section has had its chance to
                // run.
                if (finalE != null)
                {
                    throw finalE;
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught when trying to initializeFromClone trace items for ." + this.traceNum.ToString(), ex);
                throw ex;
            }
        }

        /// <summary>
        /// Sets to default.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal void SetToDefault()
        {
            // Follows the same pattern as InitializeFromClone: independent sections, with the last
            // failure kept and rethrown.
            Exception finalE = null;

            try
            {
                // Fallback defaults; the default-mapping methods leave them unchanged for trace
                // numbers they do not list.
                MTEnum.ResponseEnum responseName = MTEnum.ResponseEnum.S11;
                MTEnum.GraphTypeEnum graphType = MTEnum.GraphTypeEnum.DB;

                // With the external port test set on, the sixteen-trace mapping is used; otherwise
                // the mapping depends on the instrument model.
                if (this.SysCtrl.Configuration.IsExternalPortsTestSetOn)
                {
                    this.defaultTraceWithExtTestSet(ref responseName, ref graphType);
                }
                else
                {
                    this.defaultTrace(ref responseName, ref graphType);
                }

                // Sets the response and resets the user-defined response to driving port Port1,
                // denominator E0 and numerator S21; any failure here is recorded, whereas
                // InitializeFromClone swallows argument errors from these settings.
                try
                {
                    this.SetResponse(responseName);
                    ((IResponseSetting)this.UserDefine).DrivingPort = MTEnum.PortNumberEnum.Port1;
                    ((IResponseSetting)this.UserDefine).Denominator = MTEnum.ParamDefEnum.E0;
                    ((IResponseSetting)this.UserDefine).Numerator = MTEnum.ParamDefEnum.S21;
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught when trying to default trace response related items for ." + this.traceNum.ToString(), ex);
                    finalE = ex;
                }

                this.DisplayAnnotation = true;

                try
                {
                    ((Scaling)this.Scaling).SetToDefault();
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught when trying to default scaling items for ." + this.traceNum.ToString(), ex);
                    finalE = ex;
                }

                try
                {
                    // Memory is dropped through a direct field write, so no availability event
                    // fires; the view setter then switches to Active, which needs no memory and so
                    // passes validation.
                    this.mathOperation.SetToDefault();
                    this.memoryTraceAvailable = false;
                    this.ViewTraceMode = MTEnum.ViewTraceEnum.Active;
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught when trying to default traceoperation related items.", ex);
                    finalE = ex;
                }

                // This sits outside the section try blocks, so a rejected graph type jumps to the
                // outer catch and skips the sections after it.
                this.GraphType = graphType;
                this.TraceName = this.traceNum.ToString();

                // Resets the impedance to 50+0j through field writes, with no events and no
                // recalculation of the reflection coefficient.
                this.traceImpedanceComplex.Real = 50;
                this.traceImpedanceComplex.Imag = 0;

                try
                {
                    // The time domain is reset only when the option is available, because
                    // TimeDomain returns null otherwise.
                    if (this.TimeDomainOptionsAvailable)
                    {
                        ((PostProcessing.TimeDomain)this.TimeDomain).SetToDefault();
                    }
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught when trying to default trace timeDomain items for ." + this.traceNum.ToString(), ex);
                    finalE = ex;
                }

                try
                {
                    ((PostProcessing.Smoothing)this.Smoothing).SetToDefault();
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught when trying to default trace smoothing items for ." + this.traceNum.ToString(), ex);
                    finalE = ex;
                }

                try
                {
                    ((PostProcessing.GroupDelay)this.GroupDelay).SetToDefault();
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught when trying to default trace groupDelay items for ." + this.traceNum.ToString(), ex);
                    finalE = ex;
                }

                if (finalE != null)
                {
                    throw finalE;
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught when trying to default trace items for ." + this.traceNum.ToString(), ex);
                throw ex;
            }
        }

        /// <summary>
        /// Maps the trace number to a default response and graph type by model. For model A, traces
        /// 1 to 4 get S11, S12, S21 and S22 with DB, DB, Phase and Phase; for model B they get S11,
        /// S21, S11 and S21 with the same formats. Any other model gets S11 PolarB, S12 DBPhase,
        /// S21 DBPhase and S22 PolarB. Higher trace numbers keep the values passed in.
        /// </summary>
        private void defaultTrace(ref MTEnum.ResponseEnum res, ref MTEnum.GraphTypeEnum graphT)
        {
            if (this.SysCtrl.NIVNAModel == MTEnum.NIVNAModel.A)
            {
                switch (this.traceNum)
                {
                    case MTEnum.TraceEnum.Trace1:
                        res = MTEnum.ResponseEnum.S11;
                        graphT = MTEnum.GraphTypeEnum.DB;
                        break;

                    case MTEnum.TraceEnum.Trace2:
                        res = MTEnum.ResponseEnum.S12;
                        graphT = MTEnum.GraphTypeEnum.DB;
                        break;

                    case MTEnum.TraceEnum.Trace3:
                        res = MTEnum.ResponseEnum.S21;
                        graphT = MTEnum.GraphTypeEnum.Phase;
                        break;

                    case MTEnum.TraceEnum.Trace4:
                        res = MTEnum.ResponseEnum.S22;
                        graphT = MTEnum.GraphTypeEnum.Phase;
                        break;

                    default:
                        break;
                }
            }
            else if (this.SysCtrl.NIVNAModel == MTEnum.NIVNAModel.B)
            {
                switch (this.traceNum)
                {
                    case MTEnum.TraceEnum.Trace1:
                        res = MTEnum.ResponseEnum.S11;
                        graphT = MTEnum.GraphTypeEnum.DB;
                        break;

                    case MTEnum.TraceEnum.Trace2:
                        res = MTEnum.ResponseEnum.S21;
                        graphT = MTEnum.GraphTypeEnum.DB;
                        break;

                    case MTEnum.TraceEnum.Trace3:
                        res = MTEnum.ResponseEnum.S11;
                        graphT = MTEnum.GraphTypeEnum.Phase;
                        break;

                    case MTEnum.TraceEnum.Trace4:
                        res = MTEnum.ResponseEnum.S21;
                        graphT = MTEnum.GraphTypeEnum.Phase;
                        break;

                    default:
                        break;
                }
            }
            else
            {
                switch (this.traceNum)
                {
                    case MTEnum.TraceEnum.Trace1:
                        res = MTEnum.ResponseEnum.S11;
                        graphT = MTEnum.GraphTypeEnum.PolarB;
                        break;

                    case MTEnum.TraceEnum.Trace2:
                        res = MTEnum.ResponseEnum.S12;
                        graphT = MTEnum.GraphTypeEnum.DBPhase;
                        break;

                    case MTEnum.TraceEnum.Trace3:
                        res = MTEnum.ResponseEnum.S21;
                        graphT = MTEnum.GraphTypeEnum.DBPhase;
                        break;

                    case MTEnum.TraceEnum.Trace4:
                        res = MTEnum.ResponseEnum.S22;
                        graphT = MTEnum.GraphTypeEnum.PolarB;
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Sixteen-trace layout for the external port test set: traces 1 to 4 take S11, S12, S21
        /// and S22, and traces 5 to 16 take the remaining four-port terms. The reflection terms
        /// S11, S22, S33 and S44 get PolarB and all others get DBPhase; trace numbers beyond 16
        /// keep the caller's values.
        /// </summary>
        private void defaultTraceWithExtTestSet(ref MTEnum.ResponseEnum res, ref MTEnum.GraphTypeEnum graphT)
        {
            switch (this.traceNum)
            {
                case MTEnum.TraceEnum.Trace1:
                    res = MTEnum.ResponseEnum.S11;
                    graphT = MTEnum.GraphTypeEnum.PolarB;
                    break;

                case MTEnum.TraceEnum.Trace2:
                    res = MTEnum.ResponseEnum.S12;
                    graphT = MTEnum.GraphTypeEnum.DBPhase;
                    break;

                case MTEnum.TraceEnum.Trace3:
                    res = MTEnum.ResponseEnum.S21;
                    graphT = MTEnum.GraphTypeEnum.DBPhase;
                    break;

                case MTEnum.TraceEnum.Trace4:
                    res = MTEnum.ResponseEnum.S22;
                    graphT = MTEnum.GraphTypeEnum.PolarB;
                    break;

                case MTEnum.TraceEnum.Trace5:
                    res = MTEnum.ResponseEnum.S13;
                    graphT = MTEnum.GraphTypeEnum.DBPhase;
                    break;

                case MTEnum.TraceEnum.Trace6:
                    res = MTEnum.ResponseEnum.S14;
                    graphT = MTEnum.GraphTypeEnum.DBPhase;
                    break;

                case MTEnum.TraceEnum.Trace7:
                    res = MTEnum.ResponseEnum.S23;
                    graphT = MTEnum.GraphTypeEnum.DBPhase;
                    break;

                case MTEnum.TraceEnum.Trace8:
                    res = MTEnum.ResponseEnum.S24;
                    graphT = MTEnum.GraphTypeEnum.DBPhase;
                    break;

                case MTEnum.TraceEnum.Trace9:
                    res = MTEnum.ResponseEnum.S31;
                    graphT = MTEnum.GraphTypeEnum.DBPhase;
                    break;

                case MTEnum.TraceEnum.Trace10:
                    res = MTEnum.ResponseEnum.S32;
                    graphT = MTEnum.GraphTypeEnum.DBPhase;
                    break;

                case MTEnum.TraceEnum.Trace11:
                    res = MTEnum.ResponseEnum.S33;
                    graphT = MTEnum.GraphTypeEnum.PolarB;
                    break;

                case MTEnum.TraceEnum.Trace12:
                    res = MTEnum.ResponseEnum.S34;
                    graphT = MTEnum.GraphTypeEnum.DBPhase;
                    break;

                case MTEnum.TraceEnum.Trace13:
                    res = MTEnum.ResponseEnum.S41;
                    graphT = MTEnum.GraphTypeEnum.DBPhase;
                    break;

                case MTEnum.TraceEnum.Trace14:
                    res = MTEnum.ResponseEnum.S42;
                    graphT = MTEnum.GraphTypeEnum.DBPhase;
                    break;

                case MTEnum.TraceEnum.Trace15:
                    res = MTEnum.ResponseEnum.S43;
                    graphT = MTEnum.GraphTypeEnum.DBPhase;
                    break;

                case MTEnum.TraceEnum.Trace16:
                    res = MTEnum.ResponseEnum.S44;
                    graphT = MTEnum.GraphTypeEnum.PolarB;
                    break;

                default:
                    break;
            }
        }
        #endregion

        #region Trace Properties
        
        #region ITrace Members

        /// <summary>
        /// Gets or sets the trace post processing start block.
        /// </summary>
        /// <value>Start block.</value>
        public StartTracePostProcessingBlock TracePostProcessingStartBlock
        {
            get
            {
                return this.tracePostProcessingStartBlock;
            }
            set
            {
                this.tracePostProcessingStartBlock = value;
            }
        }

        internal GetDataBeforeMemMath DataBeforeTraceMathBlock
        {
            get
            {
                return this.dataBeforeTraceMathBlock;
            }
            set
            {
                this.dataBeforeTraceMathBlock = value;
            }
        }

        /// <summary>
        /// The getter fills a missing list with 500 entries of value 1. The setter builds a
        /// 50-entry placeholder when the field is null but then replaces it with the assigned
        /// value, so after any set the field holds exactly what was assigned, and assigning null
        /// makes the next get refill 500 entries.
        /// </summary>
        public List<FloatComplex> DataBeforeRefPlane
        {
            get
            {
                if (this.dataBeforeRefPlane == null)
                {
                    this.dataBeforeRefPlane = new List<FloatComplex>(500);
                    FloatComplex temp = new FloatComplex(1.0f);
                    for (int i = 0; i < 500; i++)
                    {
                        this.dataBeforeRefPlane.Add(temp);
                    }
                }
                return this.dataBeforeRefPlane;
            }
            set
            {
                if (this.dataBeforeRefPlane == null)
                {
                    this.dataBeforeRefPlane = new List<FloatComplex>();
                    FloatComplex temp = new FloatComplex(1.0f);
                    for (int i = 0; i < 50; i++)
                    {
                        this.dataBeforeRefPlane.Add(temp);
                    }
                }
                this.dataBeforeRefPlane = value;
            }
        }
        #endregion

        #region ITrace Members

        public TraceMemoryBuff MemoryBuffers
        {
            get { return this.memoryBuffers; }
            set { this.memoryBuffers = value; }
        }

        public TraceDataBuff TraceBuffers
        {
            get { return this.traceBuffers; }
            set { this.traceBuffers = value; }
        }
        #endregion

        #region ITrace Members

        /// <summary>
        /// Exposes the same TraceDataBuff object as TraceBuffers, through its interface.
        /// </summary>
        public ITraceDataBuffs TracePostProcessingDataBuffers
        {
            get
            {
                return this.traceBuffers;
            }
        }
        #endregion

        #region ITrace Members

        /// <summary>
        /// The live raw memory list, fetched from MemoryBuffers on each access; the internal setter
        /// replaces the list held there.
        /// </summary>
        public List<FloatComplex> MemoryRawBuf
        {
            get { return this.MemoryBuffers[MTEnum.TraceMemoryBuffEnum.MemoryRaw]; }
            internal set { this.MemoryBuffers[MTEnum.TraceMemoryBuffEnum.MemoryRaw] = value; }
        }

        public List<FloatComplex> MemoryInOutBuf
        {
            get { return this.MemoryBuffers[MTEnum.TraceMemoryBuffEnum.MemoryInOut]; }
            internal set { this.MemoryBuffers[MTEnum.TraceMemoryBuffEnum.MemoryInOut] = value; }
        }

        /// <summary>
        /// Snapshot list, not the live one; it is current only after
        /// ConfigureMemoryBuffForSerialization or a clone has filled it.
        /// </summary>
        public List<FloatComplex> SavedMemoryInOutBuf
        {
            get { return this.memoryInOutBuf; }
            internal set { this.memoryInOutBuf= value; }
        }

        public List<FloatComplex> SavedMemoryRawBuf
        {
            get { return this.saveMemoryRawBuf; }
            internal set { this.saveMemoryRawBuf = value; }
        }

        /// <summary>
        /// Reads the timeDomain field directly, bypassing the option check in TimeDomain, and
        /// throws NullReferenceException when no time-domain object is set.
        /// </summary>
        public List<FloatComplex> GateRawBuf
        {
            get
            {
                return this.timeDomain.RawGateData;
            }
        }
        #endregion

        #region ITrace Members

        public MTEnum.TraceBuffEnum CurrentBuffId
        {
            get
            {
                return this.currentBuffId;
            }
            internal set
            {
                this.currentBuffId = value;
            }
        }

        public List<IFinalData> FinalDataBuffers
        {
            get
            {
                return this.finalDataBuffers;
            }
            internal set
            { this.finalDataBuffers = value; }
        }

        public List<IFinalData> MemoryDataBuffers
        {
            get
            {
                return this.memoryDataBuffers;
            }
            internal set
            { this.memoryDataBuffers = value; }
        }

        public List<IFinalData> GateDataBuffers
        {
            get
            {
                return this.gateDataBuffers;
            }
            internal set
            { this.gateDataBuffers = value; }
        }

        /// <summary>
        /// Must be assigned before GraphType, FinalData, MemoryData or GateData are used.
        /// </summary>
        public PostProcessing.GraphTypeConversion GraphTypeConversion
        {
            get
            {
                return this.graphTypeConversion;
            }
            set { this.graphTypeConversion = value; }
        }

        #endregion

        #region ITrace Members

        /// <summary>
        /// Each S-parameter property looks its response up in the collection by enum on every read,
        /// so the collection must be set or these getters throw NullReferenceException.
        /// </summary>
        public IResponse S11
        {
            get
            {
                return this.responseCollection[MTEnum.ResponseEnum.S11];
            }
        }

        public IResponse S22
        {
            get
            {
                return this.responseCollection[MTEnum.ResponseEnum.S22];
            }
        }

        public IResponse S12
        {
            get
            {
                return this.responseCollection[MTEnum.ResponseEnum.S12];
            }
        }

        public IResponse S21
        {
            get
            {
                return this.responseCollection[MTEnum.ResponseEnum.S21];
            }
        }

        public IResponse S13
        {
            get
            {
                return this.responseCollection[MTEnum.ResponseEnum.S13];
            }
        }

        public IResponse S23
        {
            get
            {
                return this.responseCollection[MTEnum.ResponseEnum.S23];
            }
        }

        public IResponse S31
        {
            get
            {
                return this.responseCollection[MTEnum.ResponseEnum.S31];
            }
        }

        public IResponse S32
        {
            get
            {
                return this.responseCollection[MTEnum.ResponseEnum.S32];
            }
        }

        public IResponse S33
        {
            get
            {
                return this.responseCollection[MTEnum.ResponseEnum.S33];
            }
        }

        public IResponse S14
        {
            get
            {
                return this.responseCollection[MTEnum.ResponseEnum.S14];
            }
        }

        public IResponse S24
        {
            get
            {
                return this.responseCollection[MTEnum.ResponseEnum.S24];
            }
        }

        public IResponse S34
        {
            get
            {
                return this.responseCollection[MTEnum.ResponseEnum.S34];
            }
        }

        public IResponse S41
        {
            get
            {
                return this.responseCollection[MTEnum.ResponseEnum.S41];
            }
        }

        public IResponse S42
        {
            get
            {
                return this.responseCollection[MTEnum.ResponseEnum.S42];
            }
        }

        public IResponse S43
        {
            get
            {
                return this.responseCollection[MTEnum.ResponseEnum.S43];
            }
        }

        public IResponse S44
        {
            get
            {
                return this.responseCollection[MTEnum.ResponseEnum.S44];
            }
        }

        public IResponse ExternalAnalog1
        {
            get
            {
                return this.responseCollection[MTEnum.ResponseEnum.ExternalAnalog1];
            }
        }

        public IResponse ExternalAnalog2
        {
            get
            {
                return this.responseCollection[MTEnum.ResponseEnum.ExternalAnalog2];
            }
        }

        /// <summary>
        /// Per-trace user-defined response; SetToDefault and InitializeFromClone set its driving
        /// port, numerator and denominator through IResponseSetting.
        /// </summary>
        public IResponse UserDefine
        {
            get
            {
                return this.responseCollection[MTEnum.ResponseEnum.UserDefine];
            }
        }

        public IResponse MixedModeResponse
        {
            get
            {
                return this.responseCollection[MTEnum.ResponseEnum.Mixed];
            }
        }

        /// <summary>
        /// Casts the Mixed entry to IMixedModeResponse; an entry of another type throws
        /// InvalidCastException.
        /// </summary>
        public IMixedModeResponse MixedMode
        {
            get
            {
                return (IMixedModeResponse)this.MixedModeResponse;
            }
        }

        public PostProcessing.PostProcessingController TracePostProcessingController
        {
            get
            {
                return this.tracePostProcessingController;
            }
            internal set
            {
                this.tracePostProcessingController = value;
            }
        }

        /// <summary>
        /// The change event is raised from the finally block on every set, and ActionClass must be
        /// set when a handler is attached.
        /// </summary>
        public System.Drawing.Color Color
        {
            get { return this.traceColor; }
            set
            {
                try
                {
                    try
                    {
                        this.traceColor = value;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
                finally
                {
                    if (this._TraceColorChange != null)
                    {
                        this._TraceColorChange(this, new ThreeParamEventArgs<System.Drawing.Color>(this.traceColor, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                    }
                }
            }
        }

        /// <summary>
        /// Dispose, SetToDefault, InitializeFromClone and the GraphType setter cast this to the
        /// concrete Scaling class.
        /// </summary>
        public IScaling Scaling
        {
            get { return this.scaling; }
            internal set { this.scaling = value; }
        }

        public IMarkerCollection MarkerCollection
        {
            get { return this.markerCollection; }
            internal set { this.markerCollection = value; }
        }

        public ObneTec.PostProcessing.IGainCompression GainCompression
        {
            get { return this.gainCompression; }
            internal set { this.gainCompression = value; }
        }

        /// <summary>
        /// May be null; ConfigureInOutBuffSize checks for null before reading IsOn, and the mixer
        /// chains add it to the processing list as it is.
        /// </summary>
        public ObneTec.PostProcessing.IMFGC MFGC
        {
            get { return this.mfgc; }
            internal set { this.mfgc = value; }
        }

        public ObneTec.PostProcessing.ISmoothing Smoothing
        {
            get { return this.smoothing; }
            internal set { this.smoothing = value; }
        }

        public ObneTec.PostProcessing.IGroupDelay GroupDelay
        {
            get { return this.groupDelay; }
            internal set { this.groupDelay = value; }
        }

        /// <summary>
        ///  Assign graph type; raise GraphTypeEvent; update graph type conversion, scaling and limits.
        /// </summary>
        public MTEnum.GraphTypeEnum GraphType
        {
            get
            {
                return this.graphType;
            }

            // Validation and state changes happen in the try block. The finally block then always
            // pushes the current graphType, new or unchanged, to the graph conversion block,
            // listeners, scaling and limits, so those are updated even for a rejected or repeated
            // assignment.
            set
            {
                try
                {
                    try
                    {
                        // An equal value skips all state changes but still reaches the finally
                        // block.
                        if (value != this.graphType)
                        {
                            // Formatted memory is valid only in the graph type it was loaded in.
                            // When the view shows memory, the user is warned before it is dropped;
                            // otherwise it is dropped silently, and setting MemoryTraceAvailable
                            // false also switches a memory view to Active.
                            if (this.RequireMemoryTrace(this.ViewTraceMode))
                            {
                                if (this.MemoryTraceAvailable && this.MemoryFormattedRecalled)
                                {
                                    if (value != this.MemoryFormattedRecalledGraphType)
                                    {
                                        ((SystemControl)this.SysCtrl).InformClientOfDisplayMessage("Formatted memory trace will be gone.", MTEnum.DisplayInfoType.Warning);
                                        this.MemoryFormattedRecalled = false;
                                        this.MemoryTraceAvailable = false;
                                    }
                                }
                            }
                            else
                            {
                                if (this.MemoryFormattedRecalled)
                                {
                                    if (value != this.MemoryFormattedRecalledGraphType)
                                    {
                                        this.MemoryFormattedRecalled = false;
                                        this.MemoryTraceAvailable = false;
                                    }
                                }
                            }

                            // The group delay preconditions are checked before any field changes,
                            // so a rejection keeps the old type, and the finally block reports
                            // that old type to listeners.
                            if (value == MTEnum.GraphTypeEnum.GroupDelay)
                            {
                                if (this.TimeDomainIsApply)
                                {
                                    throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.InvalidOperation, "Group delay not allowed with time domain.", "Not Allowed at this time.");
                                }

                                // Group delay needs at least two points, so a numPoints of 0 or 1
                                // is rejected.
                                if (this.numPoints <= 1)
                                {
                                    throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.InvalidOperation, "StepSize too large.", "Not Allowed at this time.");
                                }

                                // Both power-sweep modes of the application configuration reject
                                // group delay.
                                if (this.ActionClass.ChannelComponents.ApplicationConfiguration.IsPowerSweepMode)
                                {
                                    throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.InvalidOperation, "Group delay not allowed in power sweep.", "Not Allowed at this time.");
                                }
                                if (this.ActionClass.ChannelComponents.ApplicationConfiguration.IsPowerSweepSweptFreq)
                                {
                                    throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.InvalidOperation, "Group delay not allowed in power sweep.", "Not Allowed at this time.");
                                }
                            }

                            // Leaving or entering group delay, or any change while smoothing is
                            // on, with the channel hold function set to Read, makes the refresh
                            // below go through the start block; the flag is not cleared here.
                            if (this.graphType == MTEnum.GraphTypeEnum.GroupDelay || value == MTEnum.GraphTypeEnum.GroupDelay || this.Smoothing.IsOn)
                            {
                                if (this.SysCtrl.ChannelCollection[this.ActionClass.ChannelNumber].Hold.Function == MTEnum.HoldFunctionEnum.Read)
                                {
                                    this.spcGrpDelayAndHold = true;
                                }
                            }
                            this.graphType = value;

                            // Double Buffered fill in the unneeded buffer and assign it to be the one going into the post processing loop
                            // Allow subscribers to check memory trace stuff
                            if (this.CurrentBuffId == MTEnum.TraceBuffEnum.B)
                            {
                                // The graph conversion block now writes into the buffer not in
                                // use: coming from B it takes index 0 (A), otherwise index 1 (B).
                                // For example, right after construction the first change targets
                                // B.
                                this.CurrentBuffId = MTEnum.TraceBuffEnum.A;
                                this.GraphTypeConversion.FinalData = this.FinalDataBuffers[0];
                            }
                            else
                            {
                                this.CurrentBuffId = MTEnum.TraceBuffEnum.B;
                                this.GraphTypeConversion.FinalData = this.FinalDataBuffers[1];
                            }

                            // With the special flag, the memory flag is set and the whole chain is
                            // queued from the start block; otherwise only the graph conversion
                            // block is queued.
                            if (this.spcGrpDelayAndHold)
                            {
                                this.InformGraphConversionOfMemoryTraceUsingStart(true);
                            }
                            else
                            {
                                this.InformGraphConversionOfMemoryTrace(true);
                            }

                            ((PostProcessing.GroupDelay)this.GroupDelay).SetGroupDelayMode(this.graphType);

                            // A new format changes the gate values, so a shown gate is marked for
                            // recalculation.
                            if (this.TimeDomainOptionsAvailable)
                            {
                                // when the graph type changed and if there is gate showing, need to recalculate gate values
                                if (this.TimeDomain.HasGateShown)
                                {
                                    this.CalculateTDGate = true;
                                }
                            }

                            // Entering group delay makes the group delay block read the point
                            // count again.
                            if (this.graphType == MTEnum.GraphTypeEnum.GroupDelay)
                            {
                                ((PostProcessing.GroupDelay)this.GroupDelay).NumPointsChanged();
                            }
                        }
                    }
                    catch (VNAException.VNAArgumentException ex)
                    {
                        // Both catches rethrow to the caller after the finally block has run.
                        throw ex;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
                finally
                {
                    // Requires GraphTypeConversion, a Scaling of the concrete Scaling class and
                    // LimitController to be set, because this runs on every assignment.
                    this.GraphTypeConversion.GraphType = this.graphType;

                    if (this._GraphTypeChange != null)
                    {
                        this._GraphTypeChange(this, new ThreeParamEventArgs<MTEnum.GraphTypeEnum>(this.graphType, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                    }

                    // update scaling graph type
                    ((Scaling)this.Scaling).TraceGraphType = this.graphType;
                    this.LimitController.GraphType = this.graphType;

                    // When SysCtrl.GpibInRemote is true, ForceCommit is called for this channel.
                    if (this.SysCtrl.GpibInRemote)
                    {
                        ((SystemControl)this.SysCtrl).ForceCommit(this.ActionClass.ChannelNumber);
                    }
                }
            }
        }

        /// <summary>
        /// Turning display on while the channel hold function is Read and the response is an
        /// SParameter copies the held data into the trace buffers and queues S-parameter processing
        /// once. Turning it off only stores the flag, and setting the same value does nothing.
        /// </summary>
        public bool IsDisplay
        {
            get
            { return this.isDisplay; }
            internal set
            {
                if (value != this.isDisplay)
                {
                    if (value)
                    {
                        if (this.AssignBufferIfInHold())
                        {
                            ((SystemControl)this.SysCtrl).PostProcessingCollection[this.ActionClass.ChannelNumber].ProcessingAppObjects[this.ActionClass.AppName].SParameter.AddToProcessQueue(false);
                        }
                    }
                    this.isDisplay = value;
                }
            }
        }

        public bool IsActive
        { get { return this.isActive; } set { this.isActive = value; } }

        /// <summary>
        /// When system control can be reached, the object is returned only if the TimeDomain_002
        /// option is present or initialization is in progress; otherwise the serialized
        /// timeDomainOptions flag decides. Callers must handle null.
        /// </summary>
        public ObneTec.PostProcessing.ITimeDomain TimeDomain
        {
            get
            {
                if (this.SysCtrl != null)
                {
                    if (this.SysCtrl.Configuration.OptionsAvailable.TimeDomain_002 || this.SysCtrl.InitializationPhase)
                    {
                        return this.timeDomain;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    if (this.timeDomainOptions)
                    {
                        return this.timeDomain;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            internal set
            {
                this.timeDomain = value;
            }
        }

        public MTEnum.TraceEnum TraceNum
        {
            get { return this.traceNum; }
            internal set { this.traceNum = value; }
        }

        /// <summary>
        /// Falls back to S11 from the collection when no response has been chosen yet.
        /// </summary>
        public IResponse Response
        {
            get
            {
                if (this.response == null)
                {
                    this.response = this.S11;
                }
                return this.response;
            }
            internal set { this.response = value; }
        }

        /// <summary>
        /// Response requested through SetResponse and waiting for SetResponseInternal to apply it;
        /// the fallback to S11 there also overwrites it.
        /// </summary>
        MTEnum.ResponseEnum _ResponseType;
        public MTEnum.ResponseEnum ResponseType
        {
            get
            {
                return _ResponseType;
            }

            set
            {
                _ResponseType = value;
            }
        }

        /// <summary>
        /// True between a response request and its application.
        /// </summary>
        bool _ResponseChanged = false;

        public bool ResponseChanged
        {
            get
            {
                return _ResponseChanged;
            }

            set
            {
                _ResponseChanged = value;
            }
        }

        /// <summary>
        /// Applies a pending response request and reports whether one was pending.
        /// SetResponseInternal runs before the flag is cleared, because its finally block queues
        /// processing and sets action flags only while ResponseChanged is still true.
        /// </summary>
        public bool ProcessingPendingSParameterChanges()
        {
            if (this.ResponseChanged)
            {
                SetResponseInternal();
                this.ResponseChanged = false;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Reached through ActionClass.ChannelComponents and null when either is missing; many
        /// members dereference it without a check.
        /// </summary>
        public ISystemControl SysCtrl
        {
            get
            {
                if (this.ActionClass != null)
                {
                    if (this.ActionClass.ChannelComponents != null)
                    {
                        return this.ActionClass.ChannelComponents.SysControl;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// During initialization the request is applied directly. Otherwise it is applied only when
        /// the response differs from the current one or is Mixed, and only after the channel's
        /// post-processing has been aborted and waited for, so the switch does not happen while
        /// processing runs.
        /// </summary>
        public void SetResponse(MTEnum.ResponseEnum responseType)
        {
            if (this.SysCtrl.InitializationPhase)
            {
                this.ConsolidateResponseChange(responseType);
            }
            else
            {
                if (responseType != ((IResponseSetting)this.Response).ParamName || responseType == MTEnum.ResponseEnum.Mixed)
                {
                    // The channel is looked up by this trace's channel number and must be a
                    // concrete Channel.
                    Channel chan = (Channel)this.SysCtrl.ChannelCollection[(int)this.ActionClass.ChannelNumber];
                    chan.AbortPostProcessingAndWait();
                    this.ConsolidateResponseChange(responseType);
                }
            }
        }

        /// <summary>
        /// Records the request and applies it in the same call.
        /// </summary>
        private void ConsolidateResponseChange(MTEnum.ResponseEnum responseType)
        {
            this.RequestResponseChange(responseType);
            this.ProcessingPendingSParameterChanges();
        }

        private void RequestResponseChange(MTEnum.ResponseEnum responseType)
        {
            this.ResponseType = responseType;
            this.ResponseChanged = true;
        }

        private void SetTraceImpedanceBaseOnMixImpedanceIfNeedTo()
        {
        }

        private bool InitializationPhase
        {
            get
            {
                return this.SysCtrl.InitializationPhase;
            }
        }

        public void SetResponseInternal()
        {
            // Requesting the current response, unless it is Mixed, does nothing here: no
            // processing is queued and no event is raised.
            if (this.ResponseType != ((IResponseSetting)this.Response).ParamName || this.ResponseType == MTEnum.ResponseEnum.Mixed)
            {
                try
                {
                    try
                    {

                        // Allow S_n match only at dual port
                        if (((int)this.ResponseType > (int)MTEnum.ResponseEnum.S22) && !this.SysCtrl.Configuration.IsExternalPortsTestSetOn)
                        {
                            // Any response whose enum value is numerically above S22 falls back to
                            // S11 unless the external port test set is on; the members this
                            // catches follow the declaration order of ResponseEnum. The pending
                            // ResponseType is overwritten, so the event below reports S11.
                            this.ResponseType = MTEnum.ResponseEnum.S11;
                        }

                        // A response type without a case leaves Response unchanged.
                        switch (this.ResponseType)
                        {
                            case MTEnum.ResponseEnum.S11:
                                this.Response = this.S11;
                                break;
                            case MTEnum.ResponseEnum.S12:
                                this.Response = this.S12;
                                break;
                            case MTEnum.ResponseEnum.S21:
                                this.Response = this.S21;
                                break;
                            case MTEnum.ResponseEnum.S22:
                                this.Response = this.S22;
                                break;
                            case MTEnum.ResponseEnum.UserDefine:
                                this.Response = this.UserDefine;
                                break;
                            case MTEnum.ResponseEnum.ExternalAnalog1:
                                this.Response = this.ExternalAnalog1;
                                break;
                            case MTEnum.ResponseEnum.ExternalAnalog2:
                                this.Response = this.ExternalAnalog2;
                                break;
                            case MTEnum.ResponseEnum.S13:
                                this.Response = this.S13;
                                break;
                            case MTEnum.ResponseEnum.S23:
                                this.Response = this.S23;
                                break;
                            case MTEnum.ResponseEnum.S31:
                                this.Response = this.S31;
                                break;
                            case MTEnum.ResponseEnum.S32:
                                this.Response = this.S32;
                                break;
                            case MTEnum.ResponseEnum.S33:
                                this.Response = this.S33;
                                break;
                            case MTEnum.ResponseEnum.S14:
                                this.Response = this.S14;
                                break;
                            case MTEnum.ResponseEnum.S24:
                                this.Response = this.S24;
                                break;
                            case MTEnum.ResponseEnum.S34:
                                this.Response = this.S34;
                                break;
                            case MTEnum.ResponseEnum.S41:
                                this.Response = this.S41;
                                break;
                            case MTEnum.ResponseEnum.S42:
                                this.Response = this.S42;
                                break;
                            case MTEnum.ResponseEnum.S43:
                                this.Response = this.S43;
                                break;
                            case MTEnum.ResponseEnum.S44:
                                this.Response = this.S44;
                                break;
                            case MTEnum.ResponseEnum.Mixed:
                                this.Response = this.MixedModeResponse;
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
                finally
                {
                    // Runs even if the switch threw. For Mixed outside initialization,
                    // BaseCalModule.PerformMixedModeInit runs for this trace number. S-parameter
                    // processing is then queued, held data is restored when hold is Read, and
                    // model-specific action flags are set before SettingChanges applies them;
                    // models other than A and B set no flags but still call SettingChanges.
                    if (this.ResponseChanged)
                    {
                        if (((IResponseSetting)this.Response).ParamName == MTEnum.ResponseEnum.Mixed)
                        {
                            if (!this.InitializationPhase)
                            // in initializing phase, those cals will be all loaded/default.
                            // don't need to mixed mode init at here in initializing phase.
                            {
                                this.ActionClass.ChannelComponents.BaseCalModule.PerformMixedModeInit((int)this.traceNum);
                            }
                        }

                        ((SystemControl)this.SysCtrl).PostProcessingCollection[this.ActionClass.ChannelNumber].ProcessingAppObjects[this.ActionClass.AppName].SParameter.AddToProcessQueue(false);

                        // after post processing, the buffer(possiblely from hold) is brought back. so the contents are no use. so don't do any thing here.
                        // the result are those tone the same with hold + all the applications will be updated.
                        this.AssignBufferIfInHold();

                        if (!this.SysCtrl.InitializationPhase)
                        {
                            this.SetTraceImpedanceBaseOnMixImpedanceIfNeedTo();
                        }

                        if (this.SysCtrl.NIVNAModel == MTEnum.NIVNAModel.B)
                        {
                            this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPChannelMeasTranslationConfig);
                        }
                        else if (this.SysCtrl.NIVNAModel == MTEnum.NIVNAModel.A)
                        {
                            // Model A sets the stop-sweep, start-sweep, clear-data-buffer and both
                            // configuration flags together.
                            this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.SendStopSweep |
                                                            ActionBitField.Flag.SendStartSweep |
                                                            ActionBitField.Flag.ClearDataBuffer |
                                                            ActionBitField.Flag.SendMeasTranslationConfig |
                                                            ActionBitField.Flag.SendMeasurementConfig);
                        }
                        
                        this.ActionClass.SettingChanges();
                    }

                    // Raised after the switch whenever the check above passed, carrying
                    // ResponseType after any fallback.
                    if (this._ResponseChange != null)
                    {
                        this._ResponseChange(this, new ThreeParamEventArgs<MTEnum.ResponseEnum>(this.ResponseType, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                    }
                }
            }
        }

        private bool AssignBufferIfInHold()
        {
            bool allocationMade = false;
            // Acts only while the channel's hold function is Read and the current response is an
            // SParameter.
            if (this.SysCtrl.HoldSetup[this.ActionClass.ChannelNumber].Function == MTEnum.HoldFunctionEnum.Read && this.Response is SParameter)
            {
                allocationMade = true;

                // data copy instead of assignment.
                // so when applications codes trying process data, they still have to calculate the data from buffer, then fill in the buffer.
                // if use assignment, there is possible that the clonedTraceData updated while, trace bufer is in processing(consume).
                ActionHelper.CopyList<FloatComplex>(this.InOutData, ((SParameter)this.response).PostProcessDataInterface.DataBuffer);
                // After the copy into Acquired, that stage is copied on to PostGainProcessing, so
                // the next processing run finds the held data in both.
                this.TraceBuffers.CopyFromTo(MTEnum.TraceDataBuffEnum.Acquired,
                                              MTEnum.TraceDataBuffEnum.PostGainProcessing);
            }

            return allocationMade; // the caller of need check this bool value to determine to busy post processing or not
        }
        #endregion

        #region ITrace Members

        public MTEnum.DataUsage TraceDataUsage
        {
            get
            {
                return HelperFunctions.GetDataUsagePerGraphType(GraphType);
            }
        }

        public IIActionClass ActionClass
        {
            get
            {
                return this.actionClass;
            }
            set
            {
                this.actionClass = value;
            }
        }
        #endregion
        #endregion

        #region Memory and final data

        #region ITrace Members

        /// <summary>
        /// Brings the snapshot lists to the size and content of the live memory lists before
        /// serialization. Null snapshots become empty lists. When memory is available, each
        /// snapshot is padded with entries of value 1, or trimmed from the end, to match, and then
        /// the live data is copied in; e.g. a live 401-point list and a 201-point snapshot add 200
        /// entries. Errors are logged and not rethrown, so serialization goes on with whatever the
        /// snapshots hold.
        /// </summary>
        private void ConfigureMemoryBuffForSerialization()
        {
            try
            {
                if (this.memoryInOutBuf == null)
                {
                    this.memoryInOutBuf = new List<FloatComplex>();
                }

                if (this.saveMemoryRawBuf == null)
                {
                    this.saveMemoryRawBuf = new List<FloatComplex>();
                }

                if (this.memoryTraceAvailable)
                {
                    int count;

                    // The live count is read before taking the lock, and the lock guards only the
                    // snapshot list.
                    count = this.MemoryInOutBuf.Count;

                    lock (this.memoryInOutBuf)
                    {
                        // Padding with entries of value 1 gives the copy below a slot for each
                        // live point.
                        if (count > this.memoryInOutBuf.Count)
                        {
                            int addValue = count - this.memoryInOutBuf.Count;
                            FloatComplex temp = new FloatComplex(1.0f);
                            for (int i = 0; i < addValue; i++)
                            {
                                this.memoryInOutBuf.Add(temp);
                            }
                        }

                        // Trims from the end, keeping the first count entries.
                        if (count < this.memoryInOutBuf.Count)
                        {
                            int removeValue = this.memoryInOutBuf.Count - count;

                            int start = count;

                            this.memoryInOutBuf.RemoveRange(start, removeValue);

                            // HelperFunctions.CallTrimExcess decides whether spare capacity is
                            // released; when it is, capacity is then set equal to the count.
                            if (HelperFunctions.CallTrimExcess(this.memoryInOutBuf))
                            {
                                this.memoryInOutBuf.TrimExcess();
                                this.memoryInOutBuf.Capacity = this.memoryInOutBuf.Count;
                            }
                        }
                    }

                    count = this.MemoryRawBuf.Count;

                    lock (this.saveMemoryRawBuf)
                    {
                        if (count > this.saveMemoryRawBuf.Count)
                        {
                            int addValue = count - this.saveMemoryRawBuf.Count;
                            FloatComplex temp = new FloatComplex(1.0f);
                            for (int i = 0; i < addValue; i++)
                            {
                                saveMemoryRawBuf.Add(temp);
                            }
                        }

                        if (count < this.saveMemoryRawBuf.Count)
                        {
                            int removeValue = this.saveMemoryRawBuf.Count - count;

                            int start = count;
                            this.saveMemoryRawBuf.RemoveRange(start, removeValue);
                            if (HelperFunctions.CallTrimExcess(this.saveMemoryRawBuf))
                            {
                                this.saveMemoryRawBuf.TrimExcess();
                                this.saveMemoryRawBuf.Capacity = this.saveMemoryRawBuf.Count;
                            }
                        }
                    }

                    // Copies the live data into the snapshots, whose lengths now match.
                    ActionHelper.CopyList<FloatComplex>(memoryInOutBuf, this.MemoryInOutBuf);
                    ActionHelper.CopyList<FloatComplex>(saveMemoryRawBuf, this.MemoryRawBuf);
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in ConfigureMemoryBuffForSerialization.", e);
            }
        }

        /// <summary>
        /// Configure memory/inOut points num buffer
        /// re-allocate its actual Count for memory and inout.
        /// </summary>
        /// <param name="points"> number of points configured to</param>
        private void ConfigureMemoryInOutBuffSize(int points)
        {
            // Sizing is left to the TraceMemoryBuff object; the memory store and recall methods
            // call this before writing.
            this.MemoryBuffers.SetNumPoint(points);
        }

        /// <summary>
        /// Pads the gate raw list with entries of value 1, or trims it from the end, to the given
        /// count under a lock on that list; the count is read before the lock. The list is reached
        /// through GateRawBuf, so the time-domain object must exist.
        /// </summary>
        private void ConfigureGateInOutBuffSize(int points)
        {
            FloatComplex temp = new FloatComplex(1.0f);
            int count = this.GateRawBuf.Count;
            lock (this.GateRawBuf)
            {
                if (points > count)
                {
                    int addPoints = points - count;
                    for (int i = 0; i < addPoints; i++)
                    {
                        this.GateRawBuf.Add(temp);
                    }
                }

                if (points < count)
                {
                    int removeValue = count - points;
                    int start = points;
                    this.GateRawBuf.RemoveRange(start, removeValue);
                    if (HelperFunctions.CallTrimExcess(this.GateRawBuf))
                    {
                        this.GateRawBuf.TrimExcess();
                        this.GateRawBuf.Capacity = this.GateRawBuf.Count;
                    }
                }
            }
        }

        /// <summary>
        /// Configure input output buffer.
        /// </summary>
        /// <param name="points"> new numPoint</param>
        /// <param name="displayPoints"> new displayNumPoint</param>
        private void ConfigureInOutBuffSize(int points, int displayPoints)
        {
            // Sets the point count of the user-defined and external analog responses, then sizes
            // the trace buffers before MFGC to the measurement points. After MFGC they take the
            // display points when MFGC is on, and otherwise the measurement points, in which case
            // the time-domain time list is resized too.
            this.UserDefine.DataInterface.NumPoints = points;
            this.ExternalAnalog1.DataInterface.NumPoints = points;
            this.ExternalAnalog2.DataInterface.NumPoints = points;

            this.TraceBuffers.SetNumPointBeforeMFGC(points);
            if (this.MFGC != null && this.MFGC.IsOn)
            {
                this.TraceBuffers.SetNumPointAfterMFGC(displayPoints);
            }
            else
            {
                this.TraceBuffers.SetNumPointAfterMFGC(points);
                if (this.TimeDomainOptionsAvailable)
                {
                    ((TimeDomainRange)this.TimeDomain.RangeSetup).ReconfigureTimeListSize(points);
                }
            }
        }

        /// <summary>
        /// Used for models A and B: only the user-defined response, both MFGC stages and the time
        /// list are sized, all to the measurement points, and displayPoints is not used.
        /// </summary>
        private void ConfigureInOutBuffSizeForVesuvius(int points, int displayPoints)
        {
            this.UserDefine.DataInterface.NumPoints = points;
            this.TraceBuffers.SetNumPointBeforeMFGC(points);
            this.TraceBuffers.SetNumPointAfterMFGC(points);
            if (this.TimeDomainOptionsAvailable)
            {
                ((TimeDomainRange)this.TimeDomain.RangeSetup).ReconfigureTimeListSize(points);
            }
        }

        internal void CleanUpObjects()
        {
        }

        /// <summary>
        /// Configures the data buff size.
        /// </summary>
        /// <param name="points">new points.</param>
        /// <param name="displayPoints">new Display points.</param>
        private void ConfigureDataBuffSize(int points, int displayPoints)
        {
            // Locks the final data object that the graph conversion block currently targets while
            // A and B are resized to the display point count; only buffers whose count differs are
            // changed.
            lock (this.FinalData)
            {
                // Both A and B are sized, so either one can become current after a graph type
                // change.
                for (int i = 0; i < 2; i++)
                {
                    if (this.FinalDataBuffers[i].NumPoints != displayPoints)
                    {
                        this.FinalDataBuffers[i].NumPoints = displayPoints;
                    }
                }
            }
            lock (this.GateData)
            {
                if (this.GateDataBuffers[0].NumPoints != displayPoints)
                {
                    this.GateDataBuffers[0].NumPoints = displayPoints;
                }
            }

            // Only models A and B resize the in/out buffers here; for other models only the
            // final-data and gate buffers change.
            if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.B || SysCtrl.NIVNAModel == MTEnum.NIVNAModel.A)
            {
                this.ConfigureInOutBuffSizeForVesuvius(points, displayPoints);
            }
        }

        /// <summary>
        /// The display count is stored first so the resize triggered by NumPoints uses it; both
        /// counts end up as val.
        /// </summary>
        internal void SetNumPointsWithDisplayPoints(int val)
        {
            this.displayNumPoints = val;
            this.NumPoints = val;
        }

        public int NumPoints
        {
            [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
            [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
            get
            {
                return this.numPoints;
            }

            // Resizes when the value changes, and also when it is unchanged but the current final
            // data has another count. Because the final buffers follow displayNumPoints, with the
            // defaults 601 and 401, setting 601 again still resizes.
            set
            {
                if (this.numPoints != value)
                {
                    ConfigureDataBuffSizeDueToNumPointsChanged(value);
                }
                else
                {
                    if (this.FinalData.NumPoints != value)
                    {
                        ConfigureDataBuffSizeDueToNumPointsChanged(value);
                    }
                }

            }
        }

        /// <summary>
        /// Order matters: the buffers are sized first, memory validity is then decided from the raw
        /// memory count, numPoints is updated, and only then are smoothing and group delay told, so
        /// they see the new count.
        /// </summary>
        private void ConfigureDataBuffSizeDueToNumPointsChanged(int value)
        {
            ConfigureDataBuffSize(value, this.displayNumPoints);

            // A matching raw memory count alone marks memory available, through the property, so
            // events fire and a memory view falls back to Active when memory becomes unavailable;
            // e.g. 401 stored points and a new value of 801 make memory unavailable.
            if (value != this.MemoryRawBuf.Count)
            {
                this.MemoryTraceAvailable = false;
            }
            else
            {
                this.MemoryTraceAvailable = true;
            }
            // This should happen at the end
            this.numPoints = value;

            ((Smoothing)this.smoothing).NumPointsChanged();
            ((GroupDelay)this.GroupDelay).NumPointsChanged();
        }

        public int DisplayNumPoints
        {
            get
            { return this.displayNumPoints; }
            internal set
            {
                // Resizes with the current numPoints before storing the new display count.
                if (this.displayNumPoints != value)
                {
                    ConfigureDataBuffSize(this.numPoints, value);
                    this.displayNumPoints = value;
                }
            }
        }

        /// <summary>
        /// Returns whichever of A or B the graph conversion block currently targets.
        /// </summary>
        public IFinalData FinalData
        {
            get { return this.GraphTypeConversion.FinalData; }
        }

        public IFinalData MemoryData
        {
            get { return this.GraphTypeConversion.MemoryData; }
        }

        public IFinalData GateData
        {
            get { return this.GraphTypeConversion.GateData; }
        }
        #endregion

        /// <summary>
        /// Gets or sets a value indicating if drawing annotation.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [display annotation]; otherwise, <c>false</c>.
        /// </value>
        public bool DisplayAnnotation
        {
            get { return this.displayAnnotation; }
            set { this.displayAnnotation = value; }
        }

        /// <summary>
        /// The Acquired stage of the trace buffers.
        /// </summary>
        public List<FloatComplex> InOutData
        {
            get { return this.TraceBuffers[MTEnum.TraceDataBuffEnum.Acquired]; }
        }

        /// <summary>
        /// The DataAfterComplexMath stage, which serves as the reference count for the memory and
        /// trace data setters.
        /// </summary>
        public List<FloatComplex> InOutDataAfterMFGC
        {
            get { return this.TraceBuffers[MTEnum.TraceDataBuffEnum.DataAfterComplexMath]; }
        }

        public MTEnum.ResponseEnum TraceResponseName
        {
            get
            {
                return ((IResponseSetting)this.Response).ParamName;
            }
        }

        /// <summary>
        /// Trace name.
        /// </summary>
        /// <value>A string that represents how trace will appear on the display.</value>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "string")]
        public string TraceName
        {
            get { return this.traceName; }
            set
            {
                this.traceName = value;
            }
        }

        public MTEnum.ViewTraceEnum ViewTraceMode
        {
            get
            {
                return this.viewTraceMode;
            }
            // An equal value does nothing except raise the event. A new value is checked by
            // ValidateTraceView: on success the math operation gets the mode, memory data is
            // flagged for recalculation and the whole chain is queued from the start block; on
            // failure VNAArgumentException is thrown. The event in finally reports the mode in
            // effect afterwards.
            set
            {
                try
                {
                    try
                    {
                        if (value != this.viewTraceMode)
                        {
                            if (ValidateTraceView(value))
                            {
                                this.viewTraceMode = value;

                                ((TraceMathOperation)this.TraceMath).ViewTraceMode = this.viewTraceMode;

                                // inform conversion of memory buffer first; data recalculate later as a part of post processing.
                                this.InformGraphConversionOfMemoryTrace(false);

                                // transfer to trace processing thread
                                this.TracePostProcessingStartBlock.AddToProcessQueue(true);
                            }
                            else
                            {
                                throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.InvalidAction, "Memory trace is invalid or not stored", "ViewTraceMode");
                            }
                        }
                    }
                    catch (VNAException.VNAArgumentException ex)
                    {
                        throw ex;
                    }
                }
                finally
                {
                    // ActionClass must be set when a handler is attached.
                    if (this._ViewTraceModeChange != null)
                    {
                        this._ViewTraceModeChange(this, new ThreeParamEventArgs<MTEnum.ViewTraceEnum>(this.viewTraceMode, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                    }
                }
            }
        }

        /// <summary>
        /// The same TraceMathOperation object as MathOperation and IntraTrace, exposed through
        /// another interface.
        /// </summary>
        public ObneTec.PostProcessing.ITraceMathOperations TraceMath
        {
            get { return this.mathOperation; }
        }

        public ObneTec.PostProcessing.ITraceConversion TraceConversion
        {
            get
            {
                return this.traceConversion;
            }
            internal set
            {
                this.traceConversion = value;
            }
        }

        #region Memory
        /// <summary>
        /// Requests CalcMemoryData
        /// </summary>
        /// <param name="addToProcess">whether add to process queue.</param>
        private void InformGraphConversionOfMemoryTrace(bool addToProcess)
        {
            // Only flags the graph conversion block to recompute memory data; with addToProcess it
            // also queues that block alone, while the Using-Start variant below queues the whole
            // chain.
            this.GraphTypeConversion.CalculateMemoryData = true;

            if(addToProcess)
                this.GraphTypeConversion.AddToProcessQueue(true);
        }

        private void InformGraphConversionOfMemoryTraceUsingStart(bool addToProcess)
        {
            this.GraphTypeConversion.CalculateMemoryData = true;

            if (addToProcess)
                this.TracePostProcessingStartBlock.AddToProcessQueue(true);
        }

        public bool MemoryTraceAvailable
        {
            get
            { return this.memoryTraceAvailable; }

            // Every assignment raises the event first. A false value while the view needs memory
            // then sets the view to Active, which enters the ViewTraceMode setter and raises its
            // event too.
            internal set
            {
                this.memoryTraceAvailable = value;

                if (this._MemoryTraceAvailableChange != null)
                {
                    this._MemoryTraceAvailableChange(this, new ThreeParamEventArgs<bool>(this.memoryTraceAvailable, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }

                if (!this.memoryTraceAvailable)
                {
                    if (this.RequireMemoryTrace(this.ViewTraceMode))
                    {
                        this.ViewTraceMode = MTEnum.ViewTraceEnum.Active;
                    }
                }
            }
        }

        /// <summary>
        /// Refuses while a previous memory recalculation is still pending. Takes the channel's
        /// post-processing sync object, then the DataAfterComplexMath, PPCloned and MemoryInOut
        /// lists, in that order, and any code taking several of these locks must keep this order.
        /// No samples are copied here: the memory lists are sized to the post-MFGC count, flags are
        /// set and the whole chain is queued.
        /// </summary>
        public void StoreTraceToMemory()
        {
            try
            {
                if (this.GraphTypeConversion.CalculateMemoryData)
                {
                    throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.InvalidAction, "Not Ready, Please Try Again.", "Not Ready.");
                }

                lock (this.ActionClass.ChannelComponents.PostProcessingParam.SynchObject)
                {
                    lock (this.TraceBuffers[MTEnum.TraceDataBuffEnum.DataAfterComplexMath])
                    {
                        lock (this.TraceBuffers[MTEnum.TraceDataBuffEnum.PPCloned])
                        {
                            lock (this.MemoryInOutBuf)
                            {
                                this.MemoryData.NumPoints = this.InOutDataAfterMFGC.Count;
                                this.ConfigureMemoryInOutBuffSize(this.InOutDataAfterMFGC.Count);

                                this.MemoryTraceAvailable = true;
                                this.MemoryFormattedRecalled = false;
                                this.finalDataRecall = false;
                                this.RegenerateMemoryTrace = true;
                            }

                            // Flags memory recalculation without queuing the graph conversion
                            // block alone; the start block queued next reaches it as part of the
                            // chain.
                            this.InformGraphConversionOfMemoryTrace(false);
                            this.TracePostProcessingStartBlock.AddToProcessQueue(true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Allowed only while the view is DataMathMemory with memory available, and not while a
        /// memory recalculation is pending. Follows the same steps as StoreTraceToMemory and also
        /// sets TraceMathSaveWithMemoryTrace, but does not take the channel's post-processing sync
        /// object.
        /// </summary>
        public void StoreDataMemMathToMemory()
        {
            try
            {
                if (this.ViewTraceMode != MTEnum.ViewTraceEnum.DataMathMemory || !this.MemoryTraceAvailable)
                {
                    throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.InvalidOperation, "Cannot Store DataMemMath if DataMemMath is not available.", "Not Allowed.");
                }

                if (this.GraphTypeConversion.CalculateMemoryData)
                {
                    throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.InvalidAction, "Not Ready, Please Try Again.", "Not Ready.");
                }

                lock (this.TraceBuffers[MTEnum.TraceDataBuffEnum.DataAfterComplexMath])
                {
                    lock (this.TraceBuffers[MTEnum.TraceDataBuffEnum.PPCloned])
                    {
                        lock (this.MemoryInOutBuf)
                        {
                            this.MemoryData.NumPoints = this.InOutDataAfterMFGC.Count;

                            this.TraceMathSaveWithMemoryTrace = true;
                            this.ConfigureMemoryInOutBuffSize(this.InOutDataAfterMFGC.Count);

                            this.MemoryTraceAvailable = true;
                            this.MemoryFormattedRecalled = false;
                            this.finalDataRecall = false;
                            this.RegenerateMemoryTrace = true;
                        }

                        this.InformGraphConversionOfMemoryTrace(false);
                        this.TracePostProcessingStartBlock.AddToProcessQueue(true);
                    }
                }
            }
            catch (VNAException.VNAArgumentException ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// True when raw memory holds at least one point.
        /// </summary>
        private bool CheckMemoryStored()
        {
            bool flag = false;
            if (this.MemoryRawBuf.Count > 0)
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Memory, DataMathMemory and DataAndMemory need a stored memory trace; other modes do not.
        /// </summary>
        private bool RequireMemoryTrace(MTEnum.ViewTraceEnum mode)
        {
            if (mode == MTEnum.ViewTraceEnum.Memory
                    || mode == MTEnum.ViewTraceEnum.DataMathMemory
                   || mode == MTEnum.ViewTraceEnum.DataAndMemory)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A mode needing memory fails when none is available, or when formatted memory was loaded
        /// under another graph type. That second case also marks memory unavailable, which can
        /// itself switch the current view to Active before this returns.
        /// </summary>
        private bool ValidateTraceView(MTEnum.ViewTraceEnum mode)
        {
            bool gate1 = true;
            if (RequireMemoryTrace(mode))
            {
                if (!this.MemoryTraceAvailable)
                {
                    gate1 = false;
                }
                else if (this.MemoryFormattedRecalled && this.GraphType != this.MemoryFormattedRecalledGraphType)
                {
                    gate1 = false;
                    // NOTICE this will invalid memory buffer
                    this.MemoryTraceAvailable = false;
                }
            }

            return gate1;
        }

        /// <summary>
        /// Writes real and imaginary parts interleaved; dataOut needs at least twice the raw memory
        /// count, e.g. 802 floats for 401 points, or IndexOutOfRangeException is thrown.
        /// </summary>
        public void GetMemoryRawData(float[] dataOut)
        {
            int index = 0;
            for (int i = 0; i < this.MemoryRawBuf.Count; i++)
            {
                dataOut[index++] = this.MemoryRawBuf[i].Real;
                dataOut[index++] = this.MemoryRawBuf[i].Imag;
            }
        }

        /// <summary>
        /// Reads interleaved pairs, and an odd trailing value is ignored, e.g. 7 floats give 3
        /// points. It sizes memory, writes only the raw memory list, and marks memory available
        /// only when the count equals the post-MFGC count; only then are regeneration requested and
        /// the whole chain queued.
        /// </summary>
        public void SetMemoryRawData(float[] dataIn)
        {
            int pointsNum = dataIn.Length / 2;
            this.MemoryData.NumPoints = pointsNum;
            this.ConfigureMemoryInOutBuffSize(pointsNum);

            lock (this.MemoryRawBuf)
            {
                int index = 0;
                for (int i = 0; i < pointsNum; i++)
                {
                    float real = dataIn[index++];
                    float imag = dataIn[index++];
                    FloatComplex temp = new FloatComplex(real, imag);
                    this.MemoryRawBuf[i] = temp;
                }
            }

            // E.g. 802 floats give 401 points; with a live post-MFGC count of 801, memory becomes
            // unavailable and nothing is queued.
            if (pointsNum == this.InOutDataAfterMFGC.Count)
            {
                this.MemoryTraceAvailable = true;
            }
            else
            {
                this.MemoryTraceAvailable = false;
            }

            this.MemoryFormattedRecalled = false;
            this.finalDataRecall = false;

            if (MemoryTraceAvailable)
            {
                this.RegenerateMemoryTrace = true;
                this.DoNotOverrideRawMemory = true;
                this.InformGraphConversionOfMemoryTrace(false);
                this.TracePostProcessingStartBlock.AddToProcessQueue(true);
            }
        }

        /// <summary>
        /// Works like the array overload but takes numPoints explicitly and writes each point to
        /// both the raw and in/out memory lists; both input lists need at least numPoints entries.
        /// </summary>
        public void SetMemoryRawData(List<float> realBuff, List<float> imagBuff, int numPoints)
        {
            int pointsNum = numPoints;

            this.MemoryData.NumPoints = pointsNum;
            this.ConfigureMemoryInOutBuffSize(pointsNum);

            lock (this.MemoryRawBuf)
            {
                for (int i = 0; i < pointsNum; i++)
                {
                    float real = realBuff[i];
                    float imag = imagBuff[i];
                    FloatComplex temp = new FloatComplex(real, imag);

                    // Both live memory lists receive the same point.
                    this.MemoryRawBuf[i] = this.MemoryInOutBuf[i] = temp;
                }
            }

            if (pointsNum == this.InOutDataAfterMFGC.Count)
            {
                this.MemoryTraceAvailable = true;
            }
            else
            {
                this.MemoryTraceAvailable = false;
            }

            this.MemoryFormattedRecalled = false;
            this.finalDataRecall = false;

            if (MemoryTraceAvailable)
            {
                this.RegenerateMemoryTrace = true;
                this.DoNotOverrideRawMemory = true;
                this.InformGraphConversionOfMemoryTrace(false);
                this.TracePostProcessingStartBlock.AddToProcessQueue(true);
            }
        }

        public int MemoryTraceNumPoint
        {
            get
            { return this.MemoryRawBuf.Count; }
        }

        /// <summary>
        /// True for the eight Polar graph types listed; GetFinalData uses it to choose impedance
        /// output.
        /// </summary>
        internal bool IsSmith
        {
            get 
            {
                bool ans = false;
                switch (this.graphType)
                {
                    case MTEnum.GraphTypeEnum.PolarL:
                    case MTEnum.GraphTypeEnum.PolarLOG:
                    case MTEnum.GraphTypeEnum.PolarRI:
                    case MTEnum.GraphTypeEnum.PolarMA:
                    case MTEnum.GraphTypeEnum.PolarR:
                    case MTEnum.GraphTypeEnum.PolarX:
                    case MTEnum.GraphTypeEnum.PolarG:
                    case MTEnum.GraphTypeEnum.PolarB:
                        ans = true;
                        break;
                    default: ans = false;
                        break;
                }
                return ans;
            }
        }

        /// <summary>
        /// Gets the final data; for Smith chart formats the values are
        /// converted from the trace data to resistance and reactance.
        /// </summary>
        /// <param name="isMemory">whether the memory data is wanted.</param>
        /// <returns>the final data.</returns>
        public IFinalData GetFinalData(bool isMemory)
        {
            // For those types the values are computed from the live post-MFGC data into a new
            // FinalData tagged B, for either value of isMemory. Otherwise the current memory or
            // final data object itself is returned, not a copy.
            IFinalData ans = null;
            if (this.IsSmith)
            {
                ans = new FinalData(MTEnum.TraceBuffEnum.B);
                ans.NumPoints = this.FinalData.NumPoints;

                List<FloatComplex> path = this.InOutDataAfterMFGC;
                float re = 0.0f;
                float im = 0.0f;
                // Each point is treated as a reflection coefficient Γ = re + j·im and converted to
                // the impedance R0(1+Γ)/(1−Γ) with a fixed R0 of 50: the real part is
                // R0(1−re²−im²)/((1−re)²+im²) and the imaginary part is 2·im·R0 over the same
                // denominator. E.g. Γ = 0.5 gives 0.75·50/0.25 = 150 and 0, and Γ = 0 gives 50; at
                // Γ = 1 both parts are 0/0, which float division turns into NaN.
                float R0 = 50.0f;
                float refMag = 0.0f;
                float temp = 0.0f;
                // Stops at the shorter of the final data count and the post-MFGC list.
                for (int i = 0; i < Math.Min(ans.NumPoints, path.Count); i++)
                {
                    re = path[i].Real;
                    im = path[i].Imag;
                    refMag = ((1 - re) * (1 - re)) + (im * im);
                    temp = 1 - (re * re) - (im * im);
                    ans.RealValues[i] = temp * R0 / refMag;
                    ans.ImagValue[i] = 2 * im * R0 / refMag;
                }
            }
            else
            {
                if (isMemory)
                {
                    ans = this.MemoryData;
                }
                else
                {
                    ans = this.FinalData;
                }
            }
            return ans;
        }

        /// <summary>
        /// Interleaves the memory final data; dataOut needs at least twice MemoryData.NumPoints
        /// entries.
        /// </summary>
        public void GetMemoryFinalData(float[] dataOut)
        {
            int index = 0;
            for (int i = 0; i < this.MemoryData.NumPoints; i++)
            {
                dataOut[index++] = this.MemoryData.RealValues[i];
                dataOut[index++] = this.MemoryData.ImagValue[i];
            }
        }

        /// <summary>
        /// Loads formatted values straight into the memory final data without queuing processing.
        /// The flag is set both before and after the write, the graph type in effect is recorded so
        /// a later type change can drop this memory, and finalDataRecall keeps the memory out of
        /// the serialized state. Memory counts as available only when the point count equals the
        /// post-MFGC count.
        /// </summary>
        public void SetMemoryFinalData(float[] dataIn)
        {
            this.MemoryFormattedRecalled = true;

            int pointsNum = dataIn.Length / 2;
            this.MemoryData.NumPoints = pointsNum;

            lock (this.MemoryData)
            {
                int index = 0;
                for (int i = 0; i < pointsNum; i++)
                {
                    float real = dataIn[index++];
                    float imag = dataIn[index++];

                    this.MemoryData.RealValues[i] = real;
                    this.MemoryData.ImagValue[i] = imag;
                }
            }

            MemoryData.StartIndex = 0;
            // The stop index is the last point, and with no points it becomes −1.
            MemoryData.StopIndex = MemoryData.NumPoints - 1;

            if (pointsNum == this.InOutDataAfterMFGC.Count)
            {
                this.MemoryTraceAvailable = true;
            }
            else
            {
                this.MemoryTraceAvailable = false;
            }

            this.MemoryFormattedRecalled = true;
            this.MemoryFormattedRecalledGraphType = this.GraphType;
            this.finalDataRecall = true;
        }

        /// <summary>
        /// usage picks which part is written: Both fills both lists, Upper fills only RealValues,
        /// Lower fills only ImagValue, and any other value writes nothing. With a matching count,
        /// the Active, DataMathMemory and Difference views switch to Memory, while Memory and
        /// DataAndMemory are left as they are.
        /// </summary>
        public void SetMemoryFinalData(List<float> upper, List<float> lower, int numPoints, MTEnum.DataUsage usage)
        {
            int pointsNum = numPoints;
            this.MemoryData.NumPoints = pointsNum;

            lock (this.MemoryData)
            {
                switch (usage)
                {
                    case MTEnum.DataUsage.Both:
                        for (int i = 0; i < pointsNum; i++)
                        {
                            this.MemoryData.RealValues[i] = upper[i];
                            this.MemoryData.ImagValue[i] = lower[i];
                        }
                        break;

                    case MTEnum.DataUsage.Upper:

                        for (int i = 0; i < pointsNum; i++)
                        {
                            this.MemoryData.RealValues[i] = upper[i];
                        }
                        break;

                    case MTEnum.DataUsage.Lower:
                        for (int i = 0; i < pointsNum; i++)
                        {
                            this.MemoryData.ImagValue[i] = lower[i];
                        }
                        break;

                    default:
                        break;
                }

                MemoryData.StartIndex = 0;
                MemoryData.StopIndex = MemoryData.NumPoints - 1;
            }

            if (MemoryData.NumPoints == this.InOutDataAfterMFGC.Count)
            {
                this.MemoryTraceAvailable = true;
                switch (this.ViewTraceMode)
                {
                    case MTEnum.ViewTraceEnum.Active:
                    case MTEnum.ViewTraceEnum.DataMathMemory:
                    case MTEnum.ViewTraceEnum.Difference:
                        {
                            this.ViewTraceMode = MTEnum.ViewTraceEnum.Memory;
                            break;
                        }
                }//switch
            }
            else
            {
                this.MemoryTraceAvailable = false;
            }

            // Unlike the array overload, this overload sets the formatted flag only here, after
            // the view may have switched.
            this.MemoryFormattedRecalled = true;
            this.MemoryFormattedRecalledGraphType = this.GraphType;
            this.finalDataRecall = true;
        }

        /// <summary>
        /// True whenever the memory final data has any points, wherever they came from.
        /// </summary>
        public bool FormattedMemoryDataAvailable
        {
            get
            {
                if (this.MemoryData.NumPoints > 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// True whenever raw memory has any points.
        /// </summary>
        public bool UnformatttedMemoryDataAvailable
        {
            get
            {
                if (this.MemoryRawBuf.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Formatted memory cannot feed trace math, so math needs memory that is available and was
        /// not loaded as formatted data.
        /// </summary>
        public bool TraceMathAvailable
        {
            get
            {
                bool available = this.MemoryTraceAvailable;
                if (this.MemoryFormattedRecalled)
                {
                    available = false;
                }
                return available;
            }
        }

        #endregion
        #endregion

        #region Time Domain Processing

        public bool TimeDomainIsApply
        {
            get
            {
                if (this.TimeDomainOptionsAvailable)
                {
                    return this.TimeDomain.IsApply;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool IsInTimeAxis
        {
            get
            {
                if (this.TimeDomainOptionsAvailable)
                {
                    return this.TimeDomain.IsInTimeAxis;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// When system control can be reached, this is true only if the TimeDomain_002 option is
        /// present and TimeDomain returned an object; otherwise the serialized flag is used.
        /// </summary>
        public bool TimeDomainOptionsAvailable
        {
            get
            {
                bool available = this.timeDomainOptions;
                if (this.SysCtrl != null)
                {
                    if (this.SysCtrl.Configuration.OptionsAvailable.TimeDomain_002 && this.TimeDomain != null)
                    {
                        available = true;
                    }
                    else
                    {
                        available = false;
                    }
                }
                return available;
            }
        }

        public bool HasGateShown
        {
            get
            {
                if (this.TimeDomainOptionsAvailable)
                {
                    return this.TimeDomain.HasGateShown;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool CalculateTDGate
        {
            get { return this.calcTDGate; }
            set { this.calcTDGate = value; }
        }

        /// <summary>
        /// Null when no time-domain object is available; otherwise it is the range setup's own
        /// list.
        /// </summary>
        public List<double> TimeList
        {
            get
            {
                if (this.TimeDomain != null)
                {
                    return this.TimeDomain.RangeSetup.TimeList;
                }
                return null;
            }
            set
            {
            }
        }

        public List<double> DistanceList
        {
            get
            {
                if (this.TimeDomain != null)
                {
                    return this.TimeDomain.RangeSetup.DistanceList;
                }
                return null;
            }
            set
            {
            }
        }

        #endregion

        #region S-Param/Ex_Analog related
        /// <summary>
        /// Uses the trace's numPoints, not numPonts: the live post-MFGC count must equal numPoints,
        /// and numPonts and both lists must hold at least that many. The copy sits in finally but
        /// runs only after validation passed; it writes the post-MFGC, PostGainProcessing and
        /// Acquired stages and then queues the whole chain. E.g. numPoints 401 with 500-entry lists
        /// writes the first 401.
        /// </summary>
        public void SetTraceData(List<float> realBuff, List<float> imagBuff, int numPonts)
        {
            int pointsNum = this.numPoints;
            bool countValid = false;
            try
            {
                try
                {
                    if (pointsNum != this.InOutDataAfterMFGC.Count || numPonts < pointsNum || realBuff.Count < pointsNum || imagBuff.Count < pointsNum)
                    {
                        throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.InvalidOperation, "Numpoint does not match", "Wrong NumPoint");
                    }
                    countValid = true;
                }
                catch (VNAException.VNAArgumentException ex)
                {
                    throw ex;
                }
            }
            finally
            {
                // On a failed check the write is skipped and the exception propagates once finally
                // completes.
                if (countValid)
                lock (this.InOutDataAfterMFGC)
                {
                    for (int i = 0; i < pointsNum; i++)
                    {
                        float real = realBuff[i];
                        float imag = imagBuff[i];
                        FloatComplex temp = new FloatComplex(real, imag);
                        this.InOutDataAfterMFGC[i] = temp;
                        this.TraceBuffers[MTEnum.TraceDataBuffEnum.PostGainProcessing][i] = this.TraceBuffers[MTEnum.TraceDataBuffEnum.Acquired][i] = temp;
                    }

                    this.TracePostProcessingStartBlock.AddToProcessQueue(true);
                }
            }
        }

        /// <summary>
        /// The pairs in the array must match the post-MFGC count exactly; only that stage is
        /// written before the chain is queued.
        /// </summary>
        public void SetTraceData(float[] dataIn)
        {
            int pointsNum = dataIn.Length / 2;
            bool countValid = false;
            try
            {
                try
                {
                    if (pointsNum != this.InOutDataAfterMFGC.Count)
                    {
                        throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.InvalidOperation, "Numpoint does not match", "Wrong NumPoint");
                    }
                    countValid = true;
                }
                catch (VNAException.VNAArgumentException ex)
                {
                    throw ex;
                }
            }
            finally
            {
                if (countValid)
                lock (this.InOutDataAfterMFGC)
                {
                    int index = 0;
                    for (int i = 0; i < pointsNum; i++)
                    {
                        float real = dataIn[index++];
                        float imag = dataIn[index++];
                        FloatComplex temp = new FloatComplex(real, imag);
                        this.InOutDataAfterMFGC[i] = temp;
                    }

                    this.TracePostProcessingStartBlock.AddToProcessQueue(true);
                }
            }
        }

        /// <summary>
        /// Changes the real part, makes the time-domain range recompute its reflection coefficient
        /// when time domain is available, and then raises the event.
        /// </summary>
        public float TraceImpedance
        {
            get
            {
                return this.traceImpedanceComplex.Real;
            }
            set
            {
                this.traceImpedanceComplex.Real = value;
                if (this.TimeDomain != null)
                {
                    ((TimeDomainRange)this.TimeDomain.RangeSetup).CalculateReflectionCoefficient();
                }

                if (this._TraceImpedanceChange != null)
                {
                    this._TraceImpedanceChange(this, new ThreeParamEventArgs<float>(this.traceImpedanceComplex.Real, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
            }
        }

        /// <summary>
        /// Direct access, with no recalculation or events.
        /// </summary>
        public FloatComplex TraceImpedanceComplex
        {
            get { return this.traceImpedanceComplex; }
            set { this.traceImpedanceComplex = value; }
        }

        public float TraceImpedanceReactiveTerm
        {
            get
            {
                return this.traceImpedanceComplex.Imag;
            }
            set { 
                this.traceImpedanceComplex.Imag = value;
                if (this.TimeDomain != null)
                {
                    ((TimeDomainRange)this.TimeDomain.RangeSetup).CalculateReflectionCoefficient();
                }

                if (this._TraceImpedanceReactiveChange != null)
                {
                    this._TraceImpedanceReactiveChange(this, new ThreeParamEventArgs<float>(this.traceImpedanceComplex.Imag, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
            }
        }

        #endregion

        #region ITrace Members

        public ITraceResponseCollection ResponseCollection
        {
            get
            {
                return this.responseCollection;
            }
            internal set
            {
                this.responseCollection = value;
            }
        }
        #endregion

        #region ITrace members added for compatibility
        public ObneTec.PostProcessing.IIntraTraceOp IntraTrace
        {
            get
            {
                return this.mathOperation;
            }
        }

        public ILimitController LimitController
        {
            get
            {
                return this.limitController;
            }
            set
            {
                this.limitController = value;
            }
        }

        /// <summary>
        /// Splits interleaved pairs into two lists and passes them to SetTraceData, e.g. 802 floats
        /// become 401 points; that method then checks the count against numPoints.
        /// </summary>
        public void SetTraceDataBeforeMemMath(float[] dataIn)
        {
            int pointsNum = dataIn.Length / 2;

            List<float> reals = new List<float>();
            List<float> imags = new List<float>();
            int index = 0;

            for (int i = 0; i < pointsNum; i++)
            {
                reals.Add(dataIn[index++]);
                imags.Add(dataIn[index++]);
            }

            this.SetTraceData(reals, imags, pointsNum);
        }

        /// <summary>
        /// Writes into whichever final buffer is current, without queuing processing. The check is
        /// against the post-MFGC count, so the final data lists must hold at least that many
        /// entries.
        /// </summary>
        public void SetTraceFinalData(float[] dataIn)
        {
            int pointsNum = dataIn.Length / 2;
            try
            {
                if (pointsNum != this.InOutDataAfterMFGC.Count)
                {
                    throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.InvalidOperation, "Numpoint does not match", "Wrong NumPoint");
                }

                lock (this.FinalData)
                {
                    int index = 0;
                    for (int i = 0; i < pointsNum; i++)
                    {
                        float real = dataIn[index++];
                        float imag = dataIn[index++];

                        this.FinalData.RealValues[i] = real;
                        this.FinalData.ImagValue[i] = imag;
                    }
                }
            }
            catch (VNAException.VNAArgumentException ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the current response's own data buffer.
        /// </summary>
        public List<FloatComplex> DataBeforePostProcessing
        {
            get
            {
                return this.Response.DataBuffer;
            }
        }

        /// <summary>
        /// used in two places,DLL/middletier/Query;
        /// but has been changed to go to the right buffer
        /// </summary>
        /// <param name="dataIn"></param>
        internal void SetTraceDataBeforePostProcessing(float[] dataIn)
        {
            // The count must equal that of the Acquired stage. Each point goes into the response's
            // buffer and into Acquired, and into the raw data buffer too when the response is an
            // SParameter. Afterwards, every trace in the channel with the same S-parameter and a
            // time-domain object, this one included when it is in the collection, queues its
            // time-domain processing again.
            int pointsNum = dataIn.Length / 2;
            bool countValid = false;
            try
            {
                try
                {
                    if (pointsNum != this.InOutData.Count)
                    {
                        throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.InvalidOperation, "Numpoint does not match", "Wrong NumPoint");
                    }
                    countValid = true;
                }
                catch (VNAException.VNAArgumentException ex)
                {
                    throw ex;
                }
            }
            finally
            {
                // Read before the validity check, so Response must be set even when the call
                // fails.
                List<FloatComplex> dataBeforePP = this.Response.DataBuffer;
                if (countValid)
                lock (dataBeforePP)
                {
                    int index = 0;
                    for (int i = 0; i < pointsNum; i++)
                    {
                        float real = dataIn[index++];
                        float imag = dataIn[index++];

                        FloatComplex temp = new FloatComplex(real, imag);
                        dataBeforePP[i] = this.InOutData[i] = temp;

                        if (this.Response is SParameter)
                        {
                            ((SParameter)this.Response).RawDataInterface.DataBuffer[i] = temp;
                        }
                    }
                }

                // if other traces with same spara are on, re-call/process its data later
                if (countValid && this.Response is SParameter)
                {
                    foreach (ITrace tr in this.ActionClass.ChannelComponents.TraceCollection)
                    {
                        if (tr.Response is SParameter && ((IResponseSetting)tr.Response).ParamName == ((IResponseSetting)this.Response).ParamName && tr.TimeDomain != null)
                        {
                            // re-call into timedomain processing
                            ((TimeDomain)tr.TimeDomain).AddToProcessQueue(true);
                        }
                    }
                }
            }
        }
        #endregion

        #region Save/Recall

        #region ITrace Members

        /// <summary>
        /// Any failure while writing the file is logged and passed on to the caller.
        /// </summary>
        public void SaveTraceFormattedData(string fileName, bool tabflag, bool useMemoryData)
        {
            // tabflag picks tabbed over spaced text. A missing memory trace raises
            // VNAArgumentException, which is rethrown without logging; other failures are logged
            // and rethrown with their stack kept.
            try
            {
                MTEnum.TXTformat format = MTEnum.TXTformat.Spaced;
                if (tabflag)
                {
                    format = MTEnum.TXTformat.Tabbed;
                }

                if (useMemoryData && !this.MemoryTraceAvailable)
                {
                    throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.InvalidAction, "No Memory trace stored for this trace.", "Not Available.");
                }

                this.Helper.GenerateTraceFormattedDataFile(fileName, format, useMemoryData);
            }
            catch (VNAException.VNAArgumentException exp)
            {
                throw exp;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SaveTraceFormattedData.", ex);
                throw;
            }
        }

        /// <summary>
        /// Same as the overload above, with the text format given directly.
        /// </summary>
        public void SaveTraceFormattedData(string fileName, MTEnum.TXTformat txtformat, bool useMemoryData)
        {
            try
            {
                if (useMemoryData && !this.MemoryTraceAvailable)
                {
                    throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.InvalidAction, "No Memory trace stored for this trace.", "Not Available.");
                }

                this.Helper.GenerateTraceFormattedDataFile(fileName, txtformat, useMemoryData);
            }
            catch (VNAException.VNAArgumentException exp)
            {
                throw exp;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SaveTraceFormattedData.", ex);
                throw;
            }
        }

        /// <summary>
        /// Unformatted counterpart of SaveTraceFormattedData, with the same memory check and error
        /// handling.
        /// </summary>
        public void SaveTraceUnFormattedData(string fileName, bool tabflag, bool useMemoryTrace)
        {
            try
            {
                MTEnum.TXTformat format = MTEnum.TXTformat.Spaced;
                if (tabflag)
                {
                    format = MTEnum.TXTformat.Tabbed;
                }

                if (useMemoryTrace && !this.MemoryTraceAvailable)
                {
                    throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.InvalidAction, "No Memory trace stored for this trace.", "Not Available.");
                }

                this.Helper.GenerateTraceUnFormattedDataFile(fileName, format, useMemoryTrace);
            }
            catch (VNAException.VNAArgumentException exp)
            {
                throw exp;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SaveTraceFormattedData.", ex);
                throw;
            }
        }

        /// <summary>
        /// Saves the trace unformatted data internal.
        /// </summary>
        /// <param name="fileName">file save to.</param>
        /// <param name="txtformat">text format of the file.</param>
        public void SaveTraceUnFormattedData(string fileName, MTEnum.TXTformat txtformat, bool useMemoryTrace)
        {
            try
            {
                if (useMemoryTrace && !this.MemoryTraceAvailable)
                {
                    throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.InvalidAction, "No Memory trace stored for this trace.", "Not Available.");
                }

                this.Helper.GenerateTraceUnFormattedDataFile(fileName, txtformat, useMemoryTrace);
            }
            catch (VNAException.VNAArgumentException exp)
            {
                throw exp;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SaveTraceFormattedData.", ex);
                throw;
            }
        }

        /// <summary>
        /// Recalls the FormattedData in to memory/channel data.
        /// </summary>
        /// <param name="fileName">file path to recall from.</param>
        public void RecallFormattedData(string fileName, bool recallIntoMemory)
        {
            // Parses first, so a parse failure leaves the formatted flag untouched. Only a recall
            // into memory marks memory as formatted, which raises TraceMathAvailableChangeEvent,
            // and the note is shown unless SysCtrl.IsNiDeviceCtrl is true.
            this.Helper.ParseFormattedDataFile(fileName, recallIntoMemory);

            if (recallIntoMemory)
            {
                this.MemoryFormattedRecalled = true;
                if (!this.SysCtrl.IsNiDeviceCtrl)
                {
                    ((SystemControl)this.SysCtrl).InformClientOfDisplayMessage("Note formatted data into memory is only temporary.", MTEnum.DisplayInfoType.Information);
                }
            }
        }

        /// <summary>
        /// Recalls the unformatted data.
        /// </summary>
        /// <param name="fileName"> file path to recall from.</param>
        public void RecallUnformattedData(string fileName, bool isIntoMemory)
        {
            // The formatted flag is cleared before parsing, so it stays cleared even when parsing
            // fails.
            this.MemoryFormattedRecalled = false;

            this.Helper.ParseUnFormattedDataFile(fileName, isIntoMemory);
        }

        #endregion

        #endregion

        #region Post processing order

        /// <summary>
        /// Flags memory data for recalculation and queues only the graph conversion block.
        /// </summary>
        public void PerformNeededActionForPhaseOffsetChange()
        {
            this.InformGraphConversionOfMemoryTrace(true);
        }

        /// <summary>
        /// The setter only stores the value; SetTraceProcessingList compares against it to skip an
        /// unchanged order.
        /// </summary>
        public MTEnum.GroupDelayOrderTypeEnum GroupDelayOrder
        {
            get { return this.groupDelayOrder; }
            set { this.groupDelayOrder = value; }
        }

        /// <summary>
        /// Rebuilds the processing chain under a lock on its list, only when the order changes.
        /// S-parameter chains are built for models A and B only, and Mixer, GainCompression and
        /// NoiseFigure get a fixed chain; the linking step needs at least one block in the list.
        /// </summary>
        public void SetTraceProcessingList(MTEnum.GroupDelayOrderTypeEnum type)
        {
            if (type != this.GroupDelayOrder)
            {
                lock (this.TracePostProcessingController.ProcessingList)
                {
                    this.TracePostProcessingController.ProcessingList.Clear();
                    List<IIPostProcessingControl> list = this.TracePostProcessingController.ProcessingList;

                    switch (this.ActionClass.AppName)
                    {
                        case MTEnum.ApplicationEnum.SParameter:
                            if (this.SysCtrl.NIVNAModel == MTEnum.NIVNAModel.B || this.SysCtrl.NIVNAModel == MTEnum.NIVNAModel.A)
                            {
                                list.Add((IIPostProcessingControl)this.TracePostProcessingStartBlock);
                                // GroupDelayFirst runs group delay before smoothing and trace
                                // math; the other order runs smoothing, the block before trace
                                // math and trace math first, with group delay just before graph
                                // conversion.
                                if (type == MTEnum.GroupDelayOrderTypeEnum.GroupDelayFirst)
                                {
                                    list.Add((IIPostProcessingControl)this.GroupDelay);
                                    list.Add((IIPostProcessingControl)this.Smoothing);
                                    list.Add((IIPostProcessingControl)this.DataBeforeTraceMathBlock);
                                    list.Add((IIPostProcessingControl)this.TraceMath);
                                    list.Add((IIPostProcessingControl)this.GraphTypeConversion);
                                }
                                else
                                {
                                    list.Add((IIPostProcessingControl)this.Smoothing);
                                    list.Add((IIPostProcessingControl)this.DataBeforeTraceMathBlock);
                                    list.Add((IIPostProcessingControl)this.TraceMath);
                                    list.Add((IIPostProcessingControl)this.GroupDelay);
                                    list.Add((IIPostProcessingControl)this.GraphTypeConversion);
                                }
                            }
                            break;

                        // Mixer, GainCompression and NoiseFigure share one chain that includes
                        // MFGC and gain compression; the group delay order does not change it.
                        case MTEnum.ApplicationEnum.Mixer:
                        case MTEnum.ApplicationEnum.GainCompression:
                        case MTEnum.ApplicationEnum.NoiseFigure:
                            list.Add((IIPostProcessingControl)this.TracePostProcessingStartBlock);
                            list.Add((IIPostProcessingControl)this.Smoothing);
                            list.Add((IIPostProcessingControl)this.MFGC);
                            list.Add((IIPostProcessingControl)this.TraceMath);
                            list.Add((IIPostProcessingControl)this.GainCompression);
                            list.Add((IIPostProcessingControl)this.GraphTypeConversion);
                            break;
                    }

                    // Links each block to the next one and ends the chain with null; e.g. six
                    // blocks give five links, and list[5] ends the chain.
                    int i = 0;
                    for (; i < list.Count - 1; i++)
                    {
                        list[i].NextProcessingBlock = list[i + 1];
                    }
                    list[i].NextProcessingBlock = null;
                }

                // Stored after the rebuild, so if the rebuild throws, the old order stays recorded
                // and a retry rebuilds the chain again.
                this.GroupDelayOrder = type;

                // With memory present, the whole chain regenerates memory from the start block and
                // the method returns; otherwise only the group delay block is queued.
                if (this.MemoryTraceAvailable)
                {
                    this.RegenerateMemoryTrace = true;
                    this.InformGraphConversionOfMemoryTrace(false);
                    this.TracePostProcessingStartBlock.AddToProcessQueue(true);
                    return;
                }

                ((PostProcessing.GroupDelay)this.GroupDelay).AddToProcessQueue(false);
            }
        }

        public bool SpecialGrpDelayAndHold
        {
            get { return this.spcGrpDelayAndHold; }
            set { this.spcGrpDelayAndHold = value; }
        }

        #endregion

        #region Mixed mode

        /// <summary>
        /// The Mixed entry must be of the concrete MixedModeResponse class.
        /// </summary>
        public IMixedModePortSettings MixedModePortSettings
        {
            get
            {
                return ((MixedModeResponse)this.MixedModeResponse).PortSettings;
            }
        }

        public void FireUpdateMixedModePortEvent()
        {
            this.SetTraceImpedanceBaseOnMixImpedanceIfNeedTo();

            if (this._UpdateMixedModePort != null)
            {
                this._UpdateMixedModePort(this, null);
            }
        }

        #endregion

        #region Autoscale
        /// <summary>
        /// Trace dataType that used by autoscale;
        /// </summary>
        internal enum FinalDataEnum
        {
            /// <summary>
            /// upper reads RealValues, lower reads ImagValue, and both marks two-part data that is
            /// scaled by two workers.
            /// </summary>
            upper,
            lower,
            both
        }

        /// <summary>
        /// Graph types not listed fall through with upper.
        /// </summary>
        protected FinalDataEnum GetTraceDataType()
        {
            FinalDataEnum info = FinalDataEnum.upper;
            try
            {
                switch (this.GraphType)
                {
                    //Types of data: 'Upper' (i.e., Real, Reference)
                    case MTEnum.GraphTypeEnum.DB:
                    case MTEnum.GraphTypeEnum.DBm:
                    case MTEnum.GraphTypeEnum.Linear:
                    case MTEnum.GraphTypeEnum.LinearMag:
                    case MTEnum.GraphTypeEnum.LinearPhase:
                    case MTEnum.GraphTypeEnum.Phase:
                    case MTEnum.GraphTypeEnum.GroupDelay:
                    case MTEnum.GraphTypeEnum.Real:
                    case MTEnum.GraphTypeEnum.StepBand:
                    case MTEnum.GraphTypeEnum.StepLow:
                    case MTEnum.GraphTypeEnum.FormattedPortZ0:
                    case MTEnum.GraphTypeEnum.DC:
                        info = Trace.FinalDataEnum.upper;
                        break;

                    //Types of data: 'Lower' (i.e., PhaseContinuous)
                    case MTEnum.GraphTypeEnum.PhaseContinuous:
                    case MTEnum.GraphTypeEnum.GroupDelayContinuous:
                        info = Trace.FinalDataEnum.lower;
                        break;

                    //Types of data: 'Both' (i.e., Polar data)
                    case MTEnum.GraphTypeEnum.DBPhase:
                    case MTEnum.GraphTypeEnum.LinearMagPhase:
                    case MTEnum.GraphTypeEnum.ReImag:
                    case MTEnum.GraphTypeEnum.LinearPolar:
                    case MTEnum.GraphTypeEnum.PolarL:
                    case MTEnum.GraphTypeEnum.PolarLOG:
                    case MTEnum.GraphTypeEnum.PolarRI:
                    case MTEnum.GraphTypeEnum.PolarMA:
                    case MTEnum.GraphTypeEnum.PolarR:
                    case MTEnum.GraphTypeEnum.PolarX:
                    case MTEnum.GraphTypeEnum.PolarG:
                    case MTEnum.GraphTypeEnum.PolarB:
                    case MTEnum.GraphTypeEnum.SmithZ:
                    case MTEnum.GraphTypeEnum.SmithY:
                    case MTEnum.GraphTypeEnum.SmithG:
                    case MTEnum.GraphTypeEnum.SmithB:
                        info = Trace.FinalDataEnum.both;
                        break;
                }
            }
            catch
            {
                throw;
            }
            return info;
        }

        /// <summary>
        /// The main worker reads RealValues, or ImagValue for the continuous phase and group delay
        /// formats. For formats with two parts, a second worker then scales the lower axis. Only
        /// GroupDelay itself, not GroupDelayContinuous, gets the group delay worker.
        /// </summary>
        public void Autoscale()
        {
            // The worker is picked from the current graph type. The main worker always runs, and
            // the lower-axis worker runs as well for two-part formats.
            AutoScaleWorker worker;
            SubTraceAutoScaleWorker subWorker;

            if (this.GraphType == MTEnum.GraphTypeEnum.GroupDelay)
            {
                worker = new GroupDelayScaleWorker(this);
            }
            else
            {
                worker = new AutoScaleWorker(this);
            }

            worker.Invoke();

            // Evaluated on the trace's current graph type after the main worker has run.
            if (this.GetTraceDataType() == Trace.FinalDataEnum.both)
            {
                subWorker = new SubTraceAutoScaleWorker(this);
                subWorker.Invoke();
            }
        }

        /// <summary>
        /// AutoScaleWorker;
        /// </summary>
        private class AutoScaleWorker
        {
            #region private properties
            /// <summary>
            /// These values are captured once, when the worker is built; a later change of the
            /// trace's current buffer or graph type does not reach a running worker.
            /// </summary>
            private Trace parentTrace;
            private IFinalData finalData;
            private MTEnum.GraphTypeEnum graphType;
            private IIActionClass actionClass; 
            private IScaling scaling;
            #endregion private propertis

            #region public properties
            public Trace ParentTrace
            {
                get
                { return this.parentTrace; }
                set
                { this.parentTrace = value; }
            }

            public IFinalData FinalData
            {
                get
                { return this.finalData; }
                set
                { this.finalData = value; }
            }

            public MTEnum.GraphTypeEnum GraphType
            {
                get
                { return this.graphType; }
                set
                { this.graphType = value; }
            }

            public IIActionClass ActionClass
            {
                get
                { return this.actionClass; }

                set
                { this.actionClass = value; }
            }

            public IScaling Scaling
            {
                get
                { return this.scaling; }
                set
                { this.scaling = value; }
            }
            #endregion publict properties

            #region constructor
            public AutoScaleWorker(Trace parentTrace)
            {
                this.ParentTrace = parentTrace;
                // Takes the final data object current at construction, that is, the buffer the
                // graph conversion block targets at that moment.
                this.FinalData = parentTrace.FinalData;
                this.GraphType = parentTrace.GraphType;
                this.ActionClass = parentTrace.ActionClass;
                this.Scaling = parentTrace.Scaling;
            }
            #endregion constructor


            /// <summary>
            /// determine the scale value and reference value.
            /// must be executed only after Raw scale and reference computed.
            /// final scale must be the nearest member of 2/5/10 LOG10(top eleven) series.
            /// final reference value must be the nearest  member of final scale's LOG10 to the base 10 series.
            /// </summary>
            /// <param name="raw"></param>
            /// <param name="final"></param>
            protected void GetFinalScaleValue(ScaleItem raw, out ScaleItem final)
            {
                // Rounds the scale up into the 1, 2, 5, 10 steps of its decade and the reference
                // to a multiple of the resulting scale's power of ten. E.g. scale 3 and reference
                // 17.4: exponent 0, mantissa 3 becomes 5, power 1, reference 17. Scale 70 and
                // reference 1234: exponent 1, mantissa 7 becomes 10, final scale 100, and the
                // reference rounds to hundreds, 1200. The scale must be positive for the logarithm
                // to be finite.
                final = new ScaleItem();
                double finalScale = 0;
                double exp = Math.Floor(Math.Log10(raw.scale));
                double v1 = raw.scale / Math.Pow(10, exp);
                // Math.Round rounds halves to even, so a mantissa of 1.5 becomes 2 and one of 2.5
                // also becomes 2.
                v1 = Math.Round(v1);

                if (v1 == 1)
                {
                    finalScale = 1;
                }
                else if ((v1 > 1) && (v1 <= 2))
                {
                    finalScale = 2;
                }
                else if ((v1 > 2) && (v1 <= 5))
                {
                    finalScale = 5;
                }
                else
                {
                    finalScale = 10;
                }

                finalScale = finalScale * Math.Pow(10, exp);

                double temp = Math.Floor(Math.Log10(finalScale));
                double nearestBase10 = Math.Pow(10, temp);


                double finalReference = 0;
                // Halves round to even here too, so −12.5 steps become −12.
                finalReference = Math.Round(raw.reference / nearestBase10) * nearestBase10;

                final.reference = finalReference;
                final.scale = finalScale;
            }

            /// <summary>
            /// A list with zero or one value takes the single-point path.
            /// </summary>
            public virtual void Invoke()
            {
                if (this.IsSinglePoint())
                {
                    this.SinglePointScaling();
                    return;
                }
                else
                {
                    this.MultiPointScaling();
                }
            }

            /// <summary>
            /// Plain pair of scale and reference, passed into and returned from GetFinalScaleValue.
            /// </summary>
            internal class ScaleItem
            {
                #region public fields
                public double scale;
                public double reference;
                #endregion public field

                public ScaleItem(double _scale, double _reference)
                {
                    scale = _scale;
                    reference = _reference;
                }

                public ScaleItem()
                {
                }
            }

            /// <summary>
            /// Trace dataType that used by autoscale;
            /// </summary>
            internal enum FinalDataEnum
            {
                /// <summary>
                /// Inside the workers this hides the outer Trace.FinalDataEnum; it has the same
                /// three members.
                /// </summary>
                upper,
                lower,
                both
            }

            /// <summary>
            /// Uses the count of the list that GetTraceDataBuffer picks, not FinalData.NumPoints,
            /// and an empty list also counts as single-point.
            /// </summary>
            protected bool IsSinglePoint()
            {
                List<float> traceOutput = this.GetTraceDataBuffer();

                if (traceOutput.Count <= 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// Reads index 0, so an empty list throws ArgumentOutOfRangeException, and
            /// SinglePointScaling has no catch around this call.
            /// </summary>
            protected float GetSinglePointValue()
            {
                List<float> traceOutput = this.GetTraceDataBuffer();
                return traceOutput[0];
            }

            /// <summary>
            /// Gets the effecive scaling per div value;
            /// </summary>
            /// <param name="value"></param>
            /// <returns></returns>
            protected virtual float GetEffeciveScalePerDiv(float value)
            {
                // Keeps the step at 0.001 or more, so a flat trace still gets a usable scale.
                if (value <= (float)0.001)
                {
                    return (float)0.001;
                }
                else
                {
                    return value;
                }
            }

            /// <summary>
            /// Gets the single point Effecive Scale Per Div value
            /// </summary>
            /// <param name="value"></param>
            /// <returns></returns>
            protected virtual float GetSinglePointEffeciveScalePerDiv(float value)
            {
                // Fixed step of 0.01 per division; the argument is ignored.
                return 0.01f;
            }

            #region bipass to PC/Scaling/SystemControl
            protected ISystemControl SysCtrl
            {
                get
                {
                    return this.ParentTrace.SysCtrl;
                }
            }
            #endregion bipass to PC/Scaling/SystemControl

            protected virtual void SinglePointScaling()
            {
                // Graph types whose enum value lies from PolarL through PolarB are skipped.
                if (GraphType >= MTEnum.GraphTypeEnum.PolarL && GraphType <= MTEnum.GraphTypeEnum.PolarB)
                {
                    // all the polar for now.
                    // there is no need to do the single point scaling for Smith Chart.
                    return;
                }

                int numDiv = SysCtrl.ChannelCollection[this.ActionClass.ChannelComponents.ChanNum].NumberOfDivision;
                // Any graph type numerically above PolarB uses 5 divisions instead of the
                // channel's count.
                if (this.GraphType > MTEnum.GraphTypeEnum.PolarB)
                {
                    //GraphType > the polar list
                    numDiv = 5;
                }

                float rslt = this.GetSinglePointEffeciveScalePerDiv(0);
                try // custom exception handling
                {
                    this.Scaling.Resolution = rslt;
                }
                catch (Exception exp)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in setting resolution: {0}" + exp.ToString(), exp);
                }

                float singlePointScaleforScreen = rslt;
                float refLine = this.Scaling.ReferenceLine;
                float singvalue = this.GetSinglePointValue();
                int half = numDiv / 2;
                float temp = 0.0f;
                int tempreal = 0;
                if (refLine < half)
                {
                    // Convert.ToInt16 first rounds the reference line to the nearest whole
                    // division.
                    tempreal = half - Convert.ToInt16(refLine);
                    temp = tempreal * singlePointScaleforScreen;
                    singvalue = singvalue - temp;
                }
                if (refLine > half)
                {
                    tempreal = Convert.ToInt16(refLine) - half;
                    temp = tempreal * singlePointScaleforScreen;
                    singvalue = singvalue + temp;
                }

                singvalue = this.GradeReferenceValue(singlePointScaleforScreen, singvalue);
                ScaleItem final;
                GetFinalScaleValue(new ScaleItem(singlePointScaleforScreen, singvalue), out final);
                try // custom exception handling
                {

                    this.Scaling.Resolution = Convert.ToSingle(final.scale);
                    this.Scaling.ReferenceValue = Convert.ToSingle(final.reference);
                }
                catch (Exception exp)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in setting ReferenceValue: {0}" + exp.ToString(), exp);
                }
            }

            /// <summary>
            /// Formats a value with a metric prefix so it fits the scaling edit box
            /// (.18229308 ---> 182.3m, 1/18229308 ---> 54.86n).
            /// </summary>
            /// <param name="value"></param>
            /// <returns></returns>
            protected static string GetDisplayString(double value)
            {
                // A new controller for each call, so every value is formatted from a fresh
                // 9-character budget and an empty result.
                FormatStateController stateCtrl = new AutoScaleWorker.FormatStateController();
                string resultString = stateCtrl.FormatString(value);
                return resultString;
            }

            /// <summary>
            /// Worked example: min −20, max −3 and 10 divisions give a span of 17 and a raw step of
            /// 1.7, which is discretized to 2. The reference line goes to division 5, the midpoint
            /// is −11.5, grading gives −10, which lies in the data range, and the final step 2 with
            /// reference −10 is written.
            /// </summary>
            protected virtual void MultiPointScaling()
            {
                try
                {
                    if (GraphType >= MTEnum.GraphTypeEnum.PolarL && GraphType <= MTEnum.GraphTypeEnum.PolarB)
                    {
                        // all the polar for now.
                        // there is no need to do MultiPointScaling for Smith Chart.
                        return;
                    }

                    int numDiv = SysCtrl.ChannelCollection[this.ActionClass.ChannelComponents.ChanNum].NumberOfDivision;
                    if (this.GraphType > MTEnum.GraphTypeEnum.PolarB)
                    {
                        //GraphType > the polar list
                        numDiv = 5;
                    }

                    float max = this.GetMaxValue();
                    float min = this.GetMinValue();
                    float difference = Math.Abs(max - min);
                    float resolution = difference / numDiv;

                    // The upscale of 100000 keeps five decimal places; a raw step under 0.000005
                    // rounds to 0, and GetEffeciveScalePerDiv below lifts it to the minimum.
                    float discrete = GetDiscreteResolution(100000, resolution);

                    discrete = GetEffeciveScalePerDiv(discrete);

                    try // custom exception handling
                    {
                        this.Scaling.Resolution = discrete;
                    }
                    catch (Exception exp)
                    {
                        MtELWrapper.WriteErrorToEventLog("Exception caught in setting resolution: {0}" + exp.ToString(), exp);
                    }

                    // Moves the reference line to the middle division (integer division, so 7
                    // divisions give 3). Since half holds the same value, the shift branches below
                    // act only if Scaling stores a value other than the one assigned.
                    this.Scaling.ReferenceLine = numDiv / 2;

                    float refLine = this.Scaling.ReferenceLine;

                    // Midpoint of the data range.
                    float referenceValue = max - difference / 2;

                    int half = numDiv / 2;
                    float temp = 0.0f;
                    int tempreal = 0;
                    if (refLine < half)
                    {
                        tempreal = half - Convert.ToInt16(refLine);
                        temp = tempreal * discrete;
                        referenceValue = referenceValue - temp;
                    }
                    if (refLine > half)
                    {
                        tempreal = Convert.ToInt16(refLine) - half;
                        temp = tempreal * discrete;
                        referenceValue = referenceValue + temp;
                    }

                    // The five-argument grading also checks the result against the data range.
                    referenceValue = GradeReferenceValue(discrete, referenceValue, min, max, numDiv);
                    ScaleItem final;
                    GetFinalScaleValue(new ScaleItem(discrete, referenceValue), out final);

                    try // custom exception handling
                    {
                        this.Scaling.Resolution = Convert.ToSingle(final.scale);
                        this.Scaling.ReferenceValue = Convert.ToSingle(final.reference);
                    }
                    catch (Exception exp)
                    {
                        MtELWrapper.WriteErrorToEventLog("Exception caught in setting ReferenceValue: {0}" + exp.ToString(), exp);
                    }
                }
                catch (Exception exp)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught MultipointScaling in Trace.cs." + exp.ToString(), exp);
                }
            }

            /// <summary>
            /// Same mapping as Trace.GetTraceDataType, applied to the worker's captured graph type.
            /// </summary>
            protected FinalDataEnum GetTraceDataType()
            {
                FinalDataEnum info = FinalDataEnum.upper;
                try
                {
                    switch (this.GraphType)
                    {
                        //Types of data: 'Upper' (i.e., Real, Reference)
                        case MTEnum.GraphTypeEnum.DB:
                        case MTEnum.GraphTypeEnum.DBm:
                        case MTEnum.GraphTypeEnum.Linear:
                        case MTEnum.GraphTypeEnum.LinearMag:
                        case MTEnum.GraphTypeEnum.LinearPhase:
                        case MTEnum.GraphTypeEnum.Phase:
                        case MTEnum.GraphTypeEnum.GroupDelay:
                        case MTEnum.GraphTypeEnum.Real:
                        case MTEnum.GraphTypeEnum.StepBand:
                        case MTEnum.GraphTypeEnum.StepLow:
                        case MTEnum.GraphTypeEnum.FormattedPortZ0:
                        case MTEnum.GraphTypeEnum.DC:
                            info = FinalDataEnum.upper;
                            break;

                        //Types of data: 'Lower' (i.e., PhaseContinuous)
                        case MTEnum.GraphTypeEnum.PhaseContinuous:
                        case MTEnum.GraphTypeEnum.GroupDelayContinuous:
                            info = FinalDataEnum.lower;
                            break;

                        //Types of data: 'Both' (i.e., Polar data)
                        case MTEnum.GraphTypeEnum.DBPhase:
                        case MTEnum.GraphTypeEnum.LinearMagPhase:
                        case MTEnum.GraphTypeEnum.ReImag:
                        case MTEnum.GraphTypeEnum.LinearPolar:
                        case MTEnum.GraphTypeEnum.PolarL:
                        case MTEnum.GraphTypeEnum.PolarLOG:
                        case MTEnum.GraphTypeEnum.PolarRI:
                        case MTEnum.GraphTypeEnum.PolarMA:
                        case MTEnum.GraphTypeEnum.PolarR:
                        case MTEnum.GraphTypeEnum.PolarX:
                        case MTEnum.GraphTypeEnum.PolarG:
                        case MTEnum.GraphTypeEnum.PolarB:
                        case MTEnum.GraphTypeEnum.SmithZ:
                        case MTEnum.GraphTypeEnum.SmithY:
                        case MTEnum.GraphTypeEnum.SmithG:
                        case MTEnum.GraphTypeEnum.SmithB:
                            info = FinalDataEnum.both;
                            break;
                    }
                }
                catch
                {
                    throw;
                }
                return info;
            }

            /// <summary>
            /// get data buffer
            /// </summary>
            /// <returns></returns>
            protected virtual List<float> GetTraceDataBuffer()
            {
                // Two-part formats are scaled here on RealValues, and SubTraceAutoScaleWorker
                // handles ImagValue.
                List<float> traceOutput = this.FinalData.RealValues;
                FinalDataEnum dataType = this.GetTraceDataType();

                switch (dataType)
                {
                    case FinalDataEnum.upper:
                        traceOutput = this.FinalData.RealValues;
                        break;

                    case FinalDataEnum.lower:
                        traceOutput = this.FinalData.ImagValue;
                        break;

                    case FinalDataEnum.both:
                        traceOutput = this.FinalData.RealValues;
                        break;
                }
                return traceOutput;
            }

            /// <summary>
            /// Generic Get Max Value helper function
            /// </summary>
            /// <returns></returns>
            protected float GetMaxValue()
            {
                // Starts at float.MinValue, which an empty list returns unchanged; the scan runs
                // under a lock on the list, and a failure is logged and the maximum found so far
                // is returned.
                float maxVal = float.MinValue;

                List<float> traceOutput = GetTraceDataBuffer();
                lock (traceOutput)
                {
                    try // custom exception handling
                    {

                        foreach (float val in traceOutput)
                        {
                            float tempVal = (float)val;
                            maxVal = Math.Max(maxVal, tempVal);
                        }
                    }
                    catch (Exception exp)
                    {
                        MtELWrapper.WriteErrorToEventLog("Exception caught in setting resolution: {0}" + exp.ToString(), exp);
                    }
                }
                return maxVal;
            }


            /// <summary>
            /// Generic Get Min Value helper function
            /// </summary>
            /// <returns></returns>
            protected float GetMinValue()
            {
                // Mirror of GetMaxValue, starting at float.MaxValue.
                float minVal = float.MaxValue;

                List<float> traceOutput = GetTraceDataBuffer();
                lock (traceOutput)
                {
                    try // custom exception handling
                    {

                        foreach (float val in traceOutput)
                        {
                            float tempVal = (float)val;
                            minVal = Math.Min(minVal, tempVal);
                        }
                    }
                    catch (Exception exp)
                    {
                        MtELWrapper.WriteErrorToEventLog("Exception caught in setting resolution: {0}" + exp.ToString(), exp);
                    }
                }
                return minVal;

            }

            /// <summary>
            /// Rounds a positive step up to the next value of the 1, 2, 5 series at the upscale's
            /// precision. E.g. 0.0214 × 100000 = 2140: the first digit 2 becomes 5 and the rest
            /// become 0, and 5000 / 100000 = 0.05. Likewise 0.0012 gives 120 → 200 → 0.002, and
            /// 0.007 gives 700 → 100 with the factor cut to 10000 → 0.01. The result lies above the
            /// input except when the product rounds to 0, which stays 0.
            /// </summary>
            protected static float GetDiscreteResolution(float upscaleFactor, float input)
            {
                /*
                 * eg: for input=0.000214521f, upscale=1000000000000.00;
                 * then: we can have a result value like: 214521,213414,214551,
                 *       we want a more-grade result value like: 250000,
                 * find out a scalePoint of this series:... 0.0001,0.0002,0.0005, 0.001,0.002,0.005,0.01...
                 * that is closest & greater than the input.
                 */

                // get the Upscaled Value
                long theUpScaledValue = System.Convert.ToInt64(input * upscaleFactor);

                // then: convert to a string
                string largePosition = theUpScaledValue.ToString();
                // The decimal digits of the upscaled value as bytes; only the first digit matters,
                // and the others are overwritten with zeros so the magnitude is kept.
                byte[] output = Encoding.UTF8.GetBytes(largePosition);
                byte firstByte = output[0], ii = 0;
                for (ii = 1; ii < output.Length; ii++)                      // maintain the positional significance
                    output[ii] = 0x30;    //0, => '0'

                // convert to equivalent range
                if (firstByte >= 0x31 && firstByte < 0x32)
                    output[0] = 0x32;    // 1 => 2
                // Each test reads the original first digit, so only one replacement applies: 1
                // becomes 2, 2 to 4 become 5, and 5 to 9 become 1 in the next decade.
                if (firstByte >= 0x32 && firstByte < 0x35)
                    output[0] = 0x35;    // 2 => 5
                if (firstByte >= 0x35)
                {
                    output[0] = 0x31;    // 5 => 10
                    // Dividing the factor by ten makes the leading 1 worth ten times its old
                    // place, e.g. 700 becomes 100 over 10000 instead of over 100000.
                    upscaleFactor = upscaleFactor / 10;
                }

                // now we compose a new string number in the following manner
                string newInt = Encoding.UTF8.GetString(output);
                // Parsed with the invariant culture and divided back down by the factor.
                long p = long.Parse(newInt, System.Globalization.NumberStyles.Any,
                        System.Globalization.CultureInfo.InvariantCulture);

                // downscaled to provide the answer
                float rslt = (float)(p / upscaleFactor);
                return rslt;
            }

            /// <summary>
            /// Grades the reference and then truncates it toward zero to a multiple of the step,
            /// since the C# remainder keeps the sign of the dividend; e.g. −11.5 with step 2 gives
            /// −11.5 − (−1.5) = −10. When the result falls outside min to max, the raw reference is
            /// returned instead.
            /// </summary>
            protected virtual float GradeReferenceValue(float rawResolution, float rawRefernceValue,
                float min, float max, int nd)
            {
                float res = this.GradeReferenceValue(rawResolution, rawRefernceValue);
                res = res - (res % rawResolution);
                float max_ref = ((nd / 2) * rawResolution) + res;
                float min_ref = res - ((nd / 2) * rawResolution);
                
                if (res > max || res < min)
                {
                    res = rawRefernceValue;
                }

                if (res > max_ref || res < min_ref)
                {
                    res = rawRefernceValue;
                }
                
                return res;
            }

            /// <summary>
            /// Rounds the reference to one decimal fewer than the step's display text shows, one
            /// fewer again when that text carries a prefix letter, and uses the absolute value of
            /// the count. E.g. step 2 displays as "2": 0 places, −1, absolute value 1, so −11.53
            /// becomes −11.5. Step 0.18229308 displays as "182.2931m": 5 characters after the
            /// separator, minus 1 and minus 1 for the prefix, so 3 decimals.
            /// </summary>
            protected virtual float GradeReferenceValue(float rawResolution, float rawRefernceValue)
            {
                string resultResolution = GetDisplayString(rawResolution);
                char[] prefixList = { 'a', 'f', 'p', 'n', 'u', 'm', 'A', 'k', 'M', 'G', 'T' };
                int decimalPlace = GetDecimalPlace(resultResolution);

                bool hasPrefix = false;
                int prefixIndex = resultResolution.IndexOfAny(prefixList);
                if (prefixIndex != -1)
                {
                    hasPrefix = true;
                }

                int numberOfDecimals = decimalPlace - 1;
                if (hasPrefix)
                {
                    numberOfDecimals--;
                }
                numberOfDecimals = Math.Abs(numberOfDecimals);

                // N formatting adds group separators for large values, and parsing with
                // NumberStyles.Any and the invariant culture reads them back.
                string referenceResult = rawRefernceValue.ToString(string.Format("N{0}", numberOfDecimals), CultureInfo.InvariantCulture);

                double parsedReferenceValue = double.Parse(referenceResult,
                   NumberStyles.Any, CultureInfo.InvariantCulture);

                return (float)parsedReferenceValue;
            }

            /// <summary>
            /// Gets number of zero which is to the right of separator.
            /// </summary>
            /// <param name="testString"> string to be caculated.</param>
            /// <returns>number of zeros to right of separator.</returns>
            protected int GetDecimalPlace(string testString)
            {
                // Counts every character after the current culture's decimal separator, a prefix
                // letter included: "0.05" gives 2, "182.2931m" gives 5 and "2" gives 0.
                string zeroReferenceStringForSeparator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;

                bool resultResovlutionHasDecimalSeparator = false;
                int decimalPlace;
                int sepratorLocation = testString.IndexOf(zeroReferenceStringForSeparator);
                if (sepratorLocation != -1)
                {
                    resultResovlutionHasDecimalSeparator = true;
                }

                if (!resultResovlutionHasDecimalSeparator)
                {
                    decimalPlace = 0;
                }
                else
                {
                    decimalPlace = testString.Length - (sepratorLocation + zeroReferenceStringForSeparator.Length);
                }
                return decimalPlace;
            }


            /// <summary>
            /// States of a small formatting machine. Each state reads and writes the controller's
            /// shared values through the wrapper properties below and names the next state to run.
            /// </summary>
            public abstract class FormatState
            {
                #region fields/types
                /// <summary>
                /// Index into prefixValue; A is the unscaled position 6 with factor 1, and
                /// BasicFormatState appends no letter for it.
                /// </summary>
                public enum prefixEnum // used in format state
                {
                    a = 0,     // atto
                    f,    // femto
                    p,     // pico
                    n,     // nano
                    u,    // micro
                    m,       // mill
                    A,
                    k,    // kilo
                    M,     // mega
                    G,     // gega
                    T      // tera
                }

                protected enum NextState // used in format state mathine
                {
                    BASIC_FORMAT_STATE,
                    GET_PREFIX_STATE,
                    LESS_THAN_ONE_STATE
                }

                /// <summary>
                /// Factors aligned with the prefixEnum positions, from 1E-18 at a to 1E12 at T.
                /// </summary>
                public static double[] prefixValue = { 1E-18, 1E-15, 1E-12, 1E-9, 1E-6, 1E-3, 1, 1E3, 1E6, 1E9, 1E12 };

                private FormatStateController stateController;
                #endregion fields

                /// <summary>
                /// Returns true once ResultString is complete, and false after choosing the next
                /// state.
                /// </summary>
                public abstract bool Run();

                #region properties
                // stateController decorator start
                protected int Nad
                {
                    get { return this.stateController.Nad; }
                    set { this.stateController.Nad = value; }
                }

                protected bool IsNegative
                {
                    get { return this.stateController.IsNegative; }
                    set { this.stateController.IsNegative = value; }
                }

                protected string ResultString
                {
                    get { return this.stateController.ResultString; }
                    set { this.stateController.ResultString = value; }
                }

                /// <summary>
                /// Length of the value in 18-decimal fixed notation with trailing zeros removed;
                /// e.g. 2 gives "2." with length 2, and 0.01 gives length 4.
                /// </summary>
                protected int GetTrueStringLength()
                {
                    // display in a fixed-point notation, then drop the trailing zeros
                    string fixedPointString = this.TestValue.ToString("F18");
                    char[] trimCharCtlist = { '0' };
                    string trimmed = fixedPointString.TrimEnd(trimCharCtlist);
                    return trimmed.Length;
                }
                // stateController Decorator end

                public FormatState.prefixEnum Prefix
                {
                    get { return this.stateController.Prefix; }
                    set { this.stateController.Prefix = value; }
                }

                // SetNextState
                protected void SetNextState(NextState stateEnum)
                {
                    // Points the controller at one of its two shared state instances; other values
                    // leave NextState unchanged.
                    switch (stateEnum)
                    {
                        case FormatState.NextState.BASIC_FORMAT_STATE:
                            this.stateController.NextState = this.stateController.BasicFormatState;
                            break;
                        case FormatState.NextState.GET_PREFIX_STATE:
                            this.stateController.NextState = this.stateController.GetPrefixState;
                            break;
                    }
                }

                /// <summary>
                /// Scales the magnitude by factors of a thousand toward the range 1 to 1000,
                /// stepping the prefix within a to T. E.g. 0.000214 → 0.214 (m) → 214 (u); 25000 →
                /// 25 (k); 0 stays at A.
                /// </summary>
                public static prefixEnum GetPrefix(double value)
                {
                    int pre = (int)prefixEnum.A;
                    if (value < 0)
                    {
                        value *= -1;
                    }

                    // Zero skips both loops, and each loop also stops at the end of the prefix
                    // range.
                    while ((value != 0) && (value < 1) && (pre > 0))
                    {
                        value *= 1000;
                        pre--;
                    }

                    while ((value != 0) && (value > 1000) && (pre < (int)prefixEnum.T))
                    {
                        value /= 1000;
                        pre++;
                    }

                    prefixEnum uu = (prefixEnum)pre;
                    return uu;

                }

                /// <summary>
                /// integerLength is the digit count of the value rounded to a whole number
                /// (Convert.ToInt64 rounds halves to even, so 2.5 gives 2). fractionLength is one
                /// less than the text length of the remaining fraction, e.g. 0.5 gives 2.
                /// BasicFormatState uses only integerLength.
                /// </summary>
                public static void GetNumberPartsLength(double theDecNumber, out int integerLength, out int fractionLength)
                {
                    long integerPart = Convert.ToInt64(theDecNumber);
                    double fractionPart = Math.Abs(theDecNumber - integerPart);

                    string theIntegerString = integerPart.ToString();
                    int integerStringLength = theIntegerString.Length;

                    string theFractionString = fractionPart.ToString();
                    int fractionStringLength = theFractionString.Length;
                    fractionStringLength--;

                    integerLength = integerStringLength;
                    fractionLength = fractionStringLength;
                }

                /// <summary>
                /// Character budget of the target text box, 9 by default, lowered by one for a
                /// minus sign.
                /// </summary>
                protected int NumberOfCharacter //number of character in this Scaling value edit box.
                {
                    get { return this.stateController.NumberOfCharacter; }
                    set { this.stateController.NumberOfCharacter = value; }
                }

                public double TestValue
                {
                    get { return this.stateController.TestValue; }
                    set { this.stateController.TestValue = value; }
                }
                #endregion properties

                // helper
                // if a decimal number contain only a 0 in the decimal part.
                // return true , otherwise return false; example: 123.00; return true
                protected bool IsInteger(double d)
                {
                    // Formats with the current culture and parses with the invariant one. A whole
                    // value such as 123.0 prints as "123" and returns true; a value beyond int
                    // range raises OverflowException, which this catch does not handle.
                    try
                    {
                        int.Parse(d.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture);
                        return true;
                    }
                    catch (FormatException)
                    {
                        return false;
                    }
                }

                #region constructor
                public FormatState(FormatStateController controller)
                {
                    this.stateController = controller;
                }

                // example of theDecNumber is 123.456 that means the first element is the
                // number of digit which has to be the decimal places
                protected int GetNumberOfDecimalPlace(double theDecNumber)
                {
                    // Returns 0 unless the integer digits plus the fraction text exceed
                    // NumberOfCharacter; then it returns the room left after the integer and the
                    // separator. E.g. 12.5 needs 4 characters and returns 0.
                    int integerPart = Convert.ToInt32(theDecNumber);
                    double fractionPart = Math.Abs(theDecNumber - integerPart);

                    string theIntegerString = integerPart.ToString();
                    int integerStringLength = theIntegerString.Length;

                    string theFractionString = fractionPart.ToString();
                    int fractionStringLength = theFractionString.Length;
                    fractionStringLength--;

                    int theStringLenght = integerStringLength + fractionStringLength;

                    int fraLength = 0;
                    if (theStringLenght > NumberOfCharacter)
                    {
                        fraLength = NumberOfCharacter - integerStringLength - 1;
                    }

                    return fraLength;
                }
                #endregion

            }

            // formateStateb
            private class GetPrefixState : FormatState
            {
                public GetPrefixState(FormatStateController controller)
                    : base(controller)
                {
                }
                /// <summary>
                /// Divides by the chosen prefix factor and hands over to BasicFormatState; e.g.
                /// 0.18229308 becomes 182.29308 with prefix m.
                /// </summary>
                public override bool Run()
                {
                    Prefix = GetPrefix(TestValue);
                    double prefixvalue = prefixValue[(int)Prefix];
                    TestValue = TestValue / prefixvalue;
                    SetNextState(NextState.BASIC_FORMAT_STATE);
                    return false;
                }
            }// GetPrefixState

            //formateStaterf
            private class BasicFormatState : FormatState
            {
                public BasicFormatState(FormatStateController controller)
                    : base(controller)
                {
                }

                /// <summary>
                /// Removes the sign, and switches to the prefix state when the fixed-point text is
                /// too long for a value under 1 or no room is left for decimals. Otherwise it
                /// rounds to the remaining room, at most Nad decimals, and appends the value and
                /// any prefix letter. E.g. 182.29308 with prefix m: 9 − 3 − 1 = 5 places, one less
                /// for the letter gives 4, so the text is "182.2931m"; 2 becomes "2".
                /// </summary>
                public override bool Run()
                {
                    if (TestValue < 0)
                    {
                        IsNegative = true;
                        // The minus sign takes one character of the budget; the value is made
                        // positive, so a second pass through this state does not subtract again.
                        NumberOfCharacter -= 1;
                        TestValue = -TestValue;
                    }

                    // A fixed-point text longer than the budget for a value under 1 means leading
                    // zeros would crowd out the digits, so a prefix is chosen instead.
                    int length = GetTrueStringLength();
                    if ((length > NumberOfCharacter) && (TestValue < 1))
                    {
                        SetNextState(NextState.GET_PREFIX_STATE);
                        return false;
                    }

                    int integerLength;
                    int fractionLength;
                    GetNumberPartsLength(this.TestValue, out integerLength, out fractionLength);

                    // Room for decimals after the integer digits and the separator.
                    int finalFraLenth = NumberOfCharacter - integerLength - 1;
                    // With the 9-character budget, 8 or more integer digits leave no room and also
                    // lead to a prefix.
                    if (finalFraLenth <= 0)
                    {
                        SetNextState(NextState.GET_PREFIX_STATE);
                        return false;
                    }

                    // A prefix letter takes one more character.
                    if (Prefix != prefixEnum.A)
                    {
                        finalFraLenth -= 1;
                    }

                    if (finalFraLenth > this.Nad)
                    {
                        finalFraLenth = this.Nad;
                    }

                    TestValue = Math.Round(TestValue, finalFraLenth);

                    if (IsNegative)
                    {
                        // ResultString starts as null, which string.Concat treats as empty, and
                        // the number is formatted with the current culture.
                        ResultString = string.Concat(ResultString, "-", this.TestValue);
                    }
                    else
                    {
                        ResultString = string.Concat(ResultString, TestValue);
                    }

                    // Prefix A adds no letter, so unscaled values print as plain numbers.
                    if (Prefix != prefixEnum.A)
                    {
                        ResultString += Prefix.ToString();
                    }

                    return true;
                }
            }//BasicFormatState

            /// <summary>
            /// FormatStateController
            /// </summary>
            public class FormatStateController
            {
                #region fields
                /// <summary>
                /// One instance of each state per controller, reused across passes.
                /// </summary>
                public FormatState BasicFormatState;
                public FormatState GetPrefixState;
                #endregion fields

                #region properties
                /// <summary>
                /// Upper limit on decimals, 4.
                /// </summary>
                private int nad = 4;
                public int Nad
                {
                    get { return this.nad; }
                    set { this.nad = value; }
                }

                //bool
                private bool isNegative;
                public bool IsNegative
                {
                    get { return isNegative; }
                    set { isNegative = value; }
                }

                // prefix
                private double rawValue;
                public double TestValue
                {
                    get { return this.rawValue; }
                    set { this.rawValue = value; }
                }

                // getprefix
                private FormatState.prefixEnum prefix;
                public FormatState.prefixEnum Prefix
                {
                    get { return this.prefix; }
                    set { this.prefix = value; }
                }

                // number of character
                // which means this scaling value edit box in GUI can hold how many number.
                private int numberOfCharacter = 9;
                public int NumberOfCharacter
                {
                    get { return this.numberOfCharacter; }
                    set { this.numberOfCharacter = value; }
                }

                // resultstring
                private string resultString;
                public string ResultString
                {
                    get { return this.resultString; }
                    set { this.resultString = value; }
                }

                // nextstate
                public FormatState NextState;

                #endregion properties
                #region constructor
                public FormatStateController()
                {
                    Init();
                }

                /// <summary>
                /// set internal value to initial state.
                /// </summary>
                void Init()
                {
                    // The states keep this controller, so they read and write its fields.
                    this.BasicFormatState = new BasicFormatState(this);
                    this.GetPrefixState = new GetPrefixState(this);

                    Prefix = FormatState.prefixEnum.A;
                    isNegative = false;
                    NextState = BasicFormatState;
                }
                #endregion construct

                //   FormatState Controller
                public string FormatString(double rawValue)
                {
                    // Init resets the prefix, the sign flag and the starting state, but not
                    // NumberOfCharacter or ResultString. A controller reused after a negative
                    // value or an earlier result keeps those, which GetDisplayString avoids by
                    // creating a new controller for each call.
                    Init(); // reset all
                    // Init value
                    TestValue = rawValue;

                    // This State
                    bool isEnd = false;
                    // main Loop; Main Algorithm
                    while (isEnd != true)
                    {
                        // Runs states until one reports a finished string.
                        isEnd = NextState.Run();
                    }
                    // final output string
                    return resultString;
                }
            }
        }

        /// <summary>
        /// GroupDelayScaleWorker handling
        /// </summary>
        private class GroupDelayScaleWorker : AutoScaleWorker
        {
            public GroupDelayScaleWorker(Trace parentTrace)
                : base(parentTrace)
            {
            }

            /// <summary>
            /// A group delay single point gets a fixed step of 1E-13.
            /// </summary>
            protected override float GetSinglePointEffeciveScalePerDiv(float value)
            {
                return Convert.ToSingle(1.0E-13);
            }

            /// <summary>
            /// Floor of 1E-13 instead of the base class's 0.001.
            /// </summary>
            protected override float GetEffeciveScalePerDiv(float value)
            {
                if (value <= 1.0E-13f)
                {
                    return (float)1.0E-13;
                }
                else
                {
                    return value;
                }
            }
            
            /// <summary>
            /// When the step's float text uses exponent notation, e.g. 1E-13, the reference is
            /// rounded in units of its own metric prefix. A reference of about 2.35E-9 displays as
            /// "2.35n" and the letter is cut off; because the display has at most four decimals,
            /// subtracting four leaves 0 places, giving 2 × 1E-9. Otherwise the reference is
            /// rounded to a decimal count computed from the step text's length.
            /// </summary>
            protected override float GradeReferenceValue(float rawResolution, float rawRefernceValue)
            {
                string tempR = rawResolution.ToString();
                string zeroReferenceStringForSeparator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
                string zeroReferenceStringForE = "E";

                bool resultResovlutionHasDecimalSeparator = false;
                int numberOfZero;

                int sepratorLocation = (int)tempR.IndexOf(zeroReferenceStringForSeparator);
                if (sepratorLocation != (int)-1)
                {
                    resultResovlutionHasDecimalSeparator = true;
                }

                // sepratorLocation is reused here for the position of E.
                sepratorLocation = tempR.IndexOf(zeroReferenceStringForE);

                if (sepratorLocation != (int)-1)
                {
                    // The prefix and its factor come from the reference value, not from the step.
                    FormatState.prefixEnum prefix = FormatState.GetPrefix(rawRefernceValue);
                    double prefixValue = FormatState.prefixValue[(int)prefix];
                    char[] prefixList = { 'a', 'f', 'p', 'n', 'u', 'm', 'A', 'k', 'M', 'G', 'T' };
                    string strA = AutoScaleWorker.GetDisplayString(rawRefernceValue);
                    int prindex = strA.IndexOfAny(prefixList);
                    if (prindex != (int)-1)
                    {
                        strA = strA.Remove(prindex);
                    }

                    // float.Parse reads the trimmed text with the current culture, which matches
                    // how the display text was produced.
                    int decimalPlace = GetDecimalPlace(strA);
                    float parseFloat = float.Parse(strA, NumberStyles.Any, CultureInfo.CurrentCulture);
                    decimalPlace = decimalPlace - 4;
                    if (decimalPlace <= 0)
                    {
                        decimalPlace = 0;
                    }

                    // The rounded mantissa is multiplied back by the prefix factor.
                    parseFloat = Convert.ToSingle(Math.Round(parseFloat, decimalPlace));
                    parseFloat = parseFloat * (float)prefixValue;
                    return parseFloat;
                }

                if (!resultResovlutionHasDecimalSeparator)
                {
                    numberOfZero = 0;
                }
                else
                {
                    numberOfZero = tempR.Length - (sepratorLocation + zeroReferenceStringForSeparator.Length);
                }

                string referenceString = rawRefernceValue.ToString(string.Format("N{0}", numberOfZero), CultureInfo.InvariantCulture);
                double parsedReferenceValue = double.Parse(referenceString, NumberStyles.Any, CultureInfo.InvariantCulture);

                return (float)parsedReferenceValue;

            }

            /// <summary>
            /// Follows the steps of the base MultiPointScaling, but takes the span in double, uses
            /// an upscale of 1E18 so very small steps keep their digits, applies the 1E-13 floor
            /// and grades with the two-argument method, which has no range check. E.g. a raw step
            /// of 2.3E-10 upscales to 230000000 and comes back as 5E-10.
            /// </summary>
            protected override void MultiPointScaling()
            {
                try
                {
                    if (GraphType >= MTEnum.GraphTypeEnum.PolarL && GraphType <= MTEnum.GraphTypeEnum.PolarB)
                    {
                        // all the polar for now.
                        // there is no need to do MultiPointScaling for Smith Chart.
                        return;
                    }

                    int numDiv = SysCtrl.ChannelCollection[this.ActionClass.ChannelComponents.ChanNum].NumberOfDivision;
                    if (this.GraphType > MTEnum.GraphTypeEnum.PolarB)
                    {
                        //GraphType > the polar list
                        numDiv = 5;
                    }

                    float max = this.GetMaxValue();
                    float min = this.GetMinValue();
                    double diff = max - min;
                    double difference = Math.Abs(diff);
                    // The span is computed in double and then divided as a float.
                    float resolution = (float)difference / numDiv;

                    float discrete = GetDiscreteResolution(1000000000000000000, resolution);

                    discrete = GetEffeciveScalePerDiv(discrete);

                    try // custom exception handling
                    {

                        this.Scaling.Resolution = discrete;

                    }
                    catch (Exception exp)
                    {
                        MtELWrapper.WriteErrorToEventLog("Exception caught in setting resolution: {0}" + exp.ToString(), exp);
                    }

                    // As in the base class, the reference line is moved to the middle division.
                    this.Scaling.ReferenceLine = numDiv / 2;

                    float refLine = this.Scaling.ReferenceLine;

                    float referenceValue = max - Convert.ToSingle(difference / 2d);

                    int half = numDiv / 2;
                    float temp = 0.0f;
                    int tempreal = 0;
                    if (refLine < half)
                    {
                        tempreal = half - Convert.ToInt16(refLine);
                        temp = tempreal * discrete;
                        referenceValue = referenceValue - temp;
                    }
                    if (refLine > half)
                    {
                        tempreal = Convert.ToInt16(refLine) - half;
                        temp = tempreal * discrete;
                        referenceValue = referenceValue + temp;
                    }                                 

                    // Uses the two-argument grading, so no check against min and max is made here.
                    float grade = GradeReferenceValue(discrete, referenceValue);
                    ScaleItem final;
                    GetFinalScaleValue(new ScaleItem(discrete, grade), out final);

                    try // custom exception handling
                    {

                        this.Scaling.Resolution = Convert.ToSingle(final.scale);
                        this.Scaling.ReferenceValue = Convert.ToSingle(final.reference);
                    }
                    catch (Exception exp)
                    {
                        MtELWrapper.WriteErrorToEventLog("Exception caught in setting ReferenceValue: {0}" + exp.ToString(), exp);
                    }
                }
                catch (Exception exp)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in multiPointScaling of trace.cs" + exp.ToString(), exp);
                }
            }
        }

        /// <summary>
        /// SubTraceAutoScaleWorker handling
        /// </summary>
        private class SubTraceAutoScaleWorker : AutoScaleWorker
        {
            public SubTraceAutoScaleWorker(Trace parentTrace)
                : base(parentTrace)
            {
            }

            /// <summary>
            /// overriding get data buffer
            /// </summary>
            /// <returns></returns>
            protected override List<float> GetTraceDataBuffer()
            {
                // Two-part formats take ImagValue here, so this worker scales the lower axis while
                // the base worker scales RealValues.
                List<float> traceOutput = this.FinalData.RealValues;
                FinalDataEnum dataType = this.GetTraceDataType();

                switch (dataType)
                {
                    case FinalDataEnum.upper:
                        traceOutput = this.FinalData.RealValues;
                        break;

                    case FinalDataEnum.lower:
                        traceOutput = this.FinalData.ImagValue;
                        break;

                    case FinalDataEnum.both:
                        traceOutput = this.FinalData.ImagValue;
                        break;
                }
                return traceOutput;
            }

            /// <summary>
            /// Uses the current LowerResolution as the step instead of a fixed value and writes it
            /// back. It shifts the value by the lower reference line's distance from the middle
            /// division, then grades and snaps it into LowerResolution and LowerReferenceValue.
            /// </summary>
            protected override void SinglePointScaling()
            {
                if (GraphType >= MTEnum.GraphTypeEnum.PolarL && GraphType <= MTEnum.GraphTypeEnum.PolarB)
                {
                    // all the polar for now.
                    // there is no need to do the single point scaling for Smith Chart.
                    return;
                }

                int numDiv = SysCtrl.ChannelCollection[this.ActionClass.ChannelComponents.ChanNum].NumberOfDivision;
                if (this.GraphType > MTEnum.GraphTypeEnum.PolarB)
                {
                    //GraphType > the polar list
                    numDiv = 5;
                }

                float resolution = this.Scaling.LowerResolution;
                float singlePointScaleforScreen = resolution;

                try // custom exception handling
                {

                    this.Scaling.LowerResolution = singlePointScaleforScreen;
                }
                catch (Exception exp)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in setting resolution: {0}" + exp.ToString(), exp);
                }

                // The shift uses the lower reference line, which this worker never moves.
                float refLine = this.Scaling.LowerReferenceLine;
                float singvalue = this.GetSinglePointValue();
                int half = numDiv / 2;
                float temp = 0.0f;
                int tempreal = 0;
                if (refLine < half)
                {
                    tempreal = half - Convert.ToInt16(refLine);
                    temp = tempreal * singlePointScaleforScreen;
                    singvalue = singvalue - temp;
                }
                if (refLine > half)
                {
                    tempreal = Convert.ToInt16(refLine) - half;
                    temp = tempreal * singlePointScaleforScreen;
                    singvalue = singvalue + temp;
                }                

                double rawScale = singlePointScaleforScreen;

                singvalue = this.GradeReferenceValue((float)rawScale, singvalue);
                ScaleItem final;
                GetFinalScaleValue(new ScaleItem(rawScale, singvalue), out final);
                try // custom exception handling
                {
                    this.Scaling.LowerResolution = Convert.ToSingle(final.scale);
                    this.Scaling.LowerReferenceValue = Convert.ToSingle(final.reference);
                }
                catch (Exception exp)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in setting ReferenceValue: {0}" + exp.ToString(), exp);
                }
            }


            /// <summary>
            /// Does not call MultiPointScaling; the multi-point path is written out here, with a
            /// floor of 0.01, no change to LowerReferenceLine and the two-argument grading, and it
            /// writes LowerResolution and LowerReferenceValue. E.g. ImagValue from −180 to 180 over
            /// 10 divisions gives 36, discretized to 50, with midpoint 0 and final reference 0.
            /// </summary>
            public override void Invoke()
            {
                if (this.IsSinglePoint())
                {
                    this.SinglePointScaling();
                    return;
                }

                if (GraphType >= MTEnum.GraphTypeEnum.PolarL && GraphType <= MTEnum.GraphTypeEnum.PolarB)
                {
                    // all the polar for now.
                    // there is no need to do the single point scaling for Smith Chart.
                    return;
                }

                int numDiv = SysCtrl.ChannelCollection[this.ActionClass.ChannelComponents.ChanNum].NumberOfDivision;
                if (this.GraphType > MTEnum.GraphTypeEnum.PolarB)
                {
                    //GraphType > the polar list
                    numDiv = 5;
                }

                float max = this.GetMaxValue();
                float min = this.GetMinValue();
                float diff = max - min;
                float difference = Math.Abs(diff);
                float resolution = (float)(difference / numDiv);

                // Uses the same 100000 upscale as the base worker.
                float discrete = GetDiscreteResolution(100000, resolution);

                if (discrete <= 0.01f)
                {
                    discrete = (float)0.01;
                }

                try // custom exception handling
                {

                    this.Scaling.LowerResolution = discrete;
                }
                catch (Exception exp)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in setting resolution: {0}" + exp.ToString(), exp);
                }

                float refLine = this.Scaling.LowerReferenceLine;

                // Midpoint of the ImagValue range.
                float referenceValue = max - difference / 2;

                int half = numDiv / 2;
                float temp = 0.0f;
                int tempreal = 0;
                if (refLine < half)
                {
                    tempreal = half - Convert.ToInt16(refLine);
                    temp = tempreal * discrete;
                    referenceValue = referenceValue - temp;
                }
                if (refLine > half)
                {
                    tempreal = Convert.ToInt16(refLine) - half;
                    temp = tempreal * discrete;
                    referenceValue = referenceValue + temp;
                }
                referenceValue = GradeReferenceValue(discrete, referenceValue);
                ScaleItem final;
                GetFinalScaleValue(new ScaleItem(discrete, referenceValue), out final);
                try // custom exception handling
                {

                    this.Scaling.LowerResolution = Convert.ToSingle(final.scale);
                    this.Scaling.LowerReferenceValue = Convert.ToSingle(final.reference);
                }
                catch (Exception exp)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in setting ReferenceValue: {0}" + exp.ToString(), exp);
                }
            }
        }
        #endregion Autoscale        
    }
}
