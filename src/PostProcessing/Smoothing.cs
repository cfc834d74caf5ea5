using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ObneTec;
using ObneTec.PostProcessing;
using VallaLio.Impl.Validation;
using VallaLio.Impl.ActionClass;
using ObneTec.MTEnum;
using System.Runtime.Serialization;
using ObneTec.VNAException;
using CenterSpace.NMath.Core;

namespace VallaLio.Impl.PostProcessing
{
    /// <summary>
    /// Summary description for Smoothing
    /// </summary>
    [Serializable]
    internal class Smoothing : PostProcessingControlBase, ISmoothing, ISerializable
    {
        #region event declarations
        /// <summary>
        /// Only this event is marked NonSerialized; the other two events are serialized along with
        /// the object's fields.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<ThreeParamEventArgs<float>> SmoothingPercentageEvent;
        public event EventHandler<ThreeParamEventArgs<int>> SmoothingPointsChangedEvent;
        public event EventHandler<ThreeParamEventArgs<bool>> SmoothingIsOnChangedEvent;
        #endregion event declarations

        #region private variable declarations
        /// <summary>
        /// Always the value returned by the validator, never the raw value a caller passed in.
        /// </summary>
        private float percentage;
        private Validator<float> percentageValidator;
        
        private bool smoothingIsOn;
        /// <summary>
        /// Starts at 1, which is the floor that CalculateSmoothingPoints enforces.
        /// </summary>
        private int smoothingPoints = 1;
        private int displayStart;
        private int displayStop;
        private IIParentTrace parentTrace;
        /// <summary>
        /// Created only by the public constructor; the serialization constructor leaves it null.
        /// </summary>
        private List<FloatComplex> smoothingBuffer;
        #endregion private variable declarations

        #region Public Methods

        /// <summary>
        /// Smoothing class constructor
        /// </summary>
        /// <param name="action"></param>
        public Smoothing(IIActionClass action, IIParentTrace parentTrace)
            : base(action)
        {
            // Parent supplies NumPoints, the memory buffer and the group delay state, so it must
            // be set before any percentage or processing call.
            this.parentTrace = parentTrace;
            smoothingBuffer = new List<FloatComplex>();
            IsATraceProcessing = true;
        }

        /// <summary>
        /// Serialization constructor
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        private Smoothing(SerializationInfo info, StreamingContext context)
        {
            // Only the three persisted values are restored here; parentTrace, the validator and
            // the buffer remain unset, so the object needs its parent and validator before use.
            try
            {
                smoothingIsOn = info.GetBoolean("SmoothingIsOn");
                percentage = info.GetSingle("SmoothingPercentage");
                smoothingPoints = info.GetInt32("SmoothingPoints");
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of Smoothing.", ex);
                throw ex;
            }
        }

        /// <summary>
        /// GetObjectData method for serialization
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("SmoothingIsOn", smoothingIsOn);
                info.AddValue("SmoothingPercentage", percentage);
                info.AddValue("SmoothingPoints", smoothingPoints);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of Smoothing.", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Copies the settings without going through the property setters, so no events fire, no
        /// sweep restarts and the points are not recalculated.
        /// </summary>
        internal void InitializeFromClone(ISmoothing clone)
        {
            try
            {
                smoothingIsOn = clone.IsOn;
                percentage = clone.Percentage;
                smoothingPoints = clone.SmoothingPoints;
                ReallocateSmoothingBuffer();
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of Smoothing.", ex);
            }
        }

        /// <summary>
        /// Function to set to default
        /// </summary>
        internal void SetToDefault()
        {
            try
            {
                // Goes through the setter, so the validator must already be assigned, and a change
                // restarts the sweep or requeues processing.
                Percentage = 0;
                // Set directly after Percentage, so that a recalculation from the old point count
                // cannot leave a value other than 1.
                smoothingPoints = 1;
                IsOn = false;
                SmoothingBuffer.Clear();
                ReallocateSmoothingBuffer();
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog(
                   "Exception caught in SetToDefault of Smoothing.", ex);               
            }
        }

        #endregion Public Methods


        #region Internal Properties
        /// <summary>
        /// Property for the percentage validator. 
        /// Creates it with the appropriate global min and max, 
        /// then uses it for all set and range checking operations
        /// </summary>
        internal Validator<float> PercentageValidator
        {
            get
            {
                return this.percentageValidator;
            }
            set
            {
                this.percentageValidator = value;
            }
        }

        /// <summary>
        /// Property for the trace parent. This object is used to set and retrieve
        /// the object <see cref="VallaLio.Impl.ActionClass">ActionClass</see>,
        /// as well as any other object that the parent trace contains.
        /// </summary>
        internal IIParentTrace Parent
        {
            get
            {
                return this.parentTrace;
            }
            set
            {
                this.parentTrace = value;
            }
        }

        internal int NumPoints
        {
            get
            {
                return Parent.NumPoints;
            }
        }

        internal void NumPointsChanged()
        {
        
            this.CalculateSmoothingPoints();
        }

        /// <summary>
        /// Calculates the number of smoothing points from the percentage and
        /// the number of points. The result is kept odd (except for 2) and at least 1.
        /// </summary>
        private void CalculateSmoothingPoints()
        {
            // Example: 201 points at 5% gives floor(10.05) = 10, which is even and so becomes 9.
            // With 0% the result is 0, which the floor below turns into 1.
            int points = (int)Math.Floor(NumPoints * (Percentage * 0.01));
            // An even count is lowered to the next odd number, so the window has a centre point. A
            // count of 2 is left unchanged.
            if (points != 2 && IsNumEven(points) && points > 1)
                points--;
            if (points <= 0)
                points = 1;
            // Goes through the setter so the SmoothingPointsChangedEvent fires even when the count
            // does not change.
            SmoothingPoints = points;
        }

        #endregion Internal Properties

        #region Public Properties              

        /// <summary>
        /// Property for the smoothing percentage. This sets 
        /// the actual percentage value of number of points to take in
        /// consideration when smoothing.
        /// </summary>
        public float Percentage
        {
            get
            {
                return this.percentage;
            }

            set
            {
                float actualValue = this.percentage;
                try
                {
                    try
                    {
                        // The validator writes the value it accepts, possibly clamped, into
                        // actualValue, also when it then throws. If it throws before writing,
                        // actualValue keeps the current percentage.
                        this.PercentageValidator.Validate(value, ref actualValue);
                    }
                    catch (VNAArgumentException ex)
                    {
                        // Rethrowing with throw ex resets the stack trace. The finally block still
                        // runs before the exception leaves the setter.
                        throw ex;
                    }
                }
                finally
                {
                    //if we are setting the same value that we've had before,
                    //don't pull the rug out from underneath the sweep.
                    if (percentage != actualValue)
                    {
                        // Runs only when the validator wrote a value, possibly clamped, that
                        // differs from the current percentage.
                        this.percentage = actualValue;

                        this.CalculateSmoothingPoints();
                        // When the hold function is Smoothing, only the trace is reprocessed and
                        // the sweep is not restarted, so the held data is smoothed again.
                        if ((HoldFunctionEnum)
                        this.ChannelComponents.SysControl.HoldSetup[this.ChanNum].Function == HoldFunctionEnum.Smoothing)
                        {
                            Parent.SpecialGrpDelayAndHold = true;
                            Parent.TracePostProcessingStartBlock.AddToProcessQueue(true);
                        }
                        else
                        SetRestartSweep();
                    }
                    // The event fires on every set, including when nothing changed and when
                    // validation failed.
                    if (this.SmoothingPercentageEvent != null)
                        this.SmoothingPercentageEvent(this, new ThreeParamEventArgs<float>(actualValue, ChanNum, AppName));
                }
            }
        }

        /// <summary>
        /// Property for smoothing points.  This is the actual number that will be
        /// averaged using the percentage value.
        /// </summary>
        public int SmoothingPoints
        {
            get
            {
                return smoothingPoints;
            }
            internal set
            {                
                try
                {
                    // No range check is done here; the value is limited only in
                    // CalculateSmoothingPoints and PerformProcessing.
                    smoothingPoints = value;
                    ReallocateSmoothingBuffer();
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog(
                                "Exception caught in setting SmoothingPoints.", ex);                    
                }
                finally
                {
                    // This fires even when the value is unchanged or the hook threw.
                    if (this.SmoothingPointsChangedEvent != null)
                        this.SmoothingPointsChangedEvent(this, new ThreeParamEventArgs<int>(smoothingPoints, ChanNum, AppName));
                }
            }
        }

        /// <summary>
        /// Check sent value to determine if it's even.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private bool IsNumEven(int val)
        {
            bool IsNumEven = false;
            if ((val % 2) == 0) //then it's even
                IsNumEven = true;
            return IsNumEven;
        }

        /// <summary>
        /// Set restart sweep.  Restart the sweep to take these changes into account.
        /// </summary>
        private void SetRestartSweep()
        {
            this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.RestartSweep);
            this.ActionClass.SettingChanges();
        }

        /// <summary>
        /// Property that turns the smoothing algorithm on and off.
        /// </summary>
        public override bool IsOn
        {
            get
            {
                return smoothingIsOn;
            }
            set
            {
                try
                {
                    // Setting the same value again does not restart the sweep or requeue
                    // processing, but the event below still fires.
                    if (smoothingIsOn != value)
                    {   
                        smoothingIsOn = value;
                        ReallocateSmoothingBuffer();
                        if ((HoldFunctionEnum)
                        this.ChannelComponents.SysControl.HoldSetup[this.ChanNum].Function == HoldFunctionEnum.Smoothing)
                        {
                            Parent.SpecialGrpDelayAndHold = true;
                            Parent.TracePostProcessingStartBlock.AddToProcessQueue(true);
                        }
                        else
                            SetRestartSweep();
                    }
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog(
               "Exception caught in setting IsOn in smoothing.", ex);
                }
                finally
                {
                    // Reports the stored state, which stays at the old value if the assignment
                    // never ran.
                    if (this.SmoothingIsOnChangedEvent != null)
                        this.SmoothingIsOnChangedEvent(this, new ThreeParamEventArgs<bool>(smoothingIsOn, ChanNum, this.AppName));
                }
            }
        }

        /// <summary>
        /// Hook for reallocating the Smoothing Buffer; it currently does nothing.
        /// </summary>
        internal void ReallocateSmoothingBuffer()
        {
        }

        /// <summary>
        /// Property to determine whether to apply smoothing before or after
        /// group delay if group delay is on.
        /// </summary>
        private bool IsGroupDelayBeforeSmoothing
        {
            get 
            {
                bool isGroupDelayBeforeSmoothing = false;
                // Both conditions must hold; an order setting of beforeSmoothing is ignored while
                // group delay is off.
                if (parentTrace.GroupDelay.IsOn && 
                    Parent.GroupDelayOrder == GroupDelayOrderTypeEnum.beforeSmoothing)
                    isGroupDelayBeforeSmoothing = true;
                return isGroupDelayBeforeSmoothing; 
            }
        }

        public override int StartProcessIndex
        {
            get
            {
                int start = base.StartProcessIndex;
                // When group delay runs first, smoothing uses the display range group delay
                // produced, not the base processing range.
                if ((Parent.GroupDelayOrder == GroupDelayOrderTypeEnum.beforeSmoothing) &&
                    parentTrace.GroupDelay.IsOn)
                {
                    start = parentTrace.GroupDelay.DisplayStart;
                }

                return start;
            }
        }

        public override int StopProcessIndex
        {
            get
            {
                int stop = base.StopProcessIndex;
                if ((Parent.GroupDelayOrder == GroupDelayOrderTypeEnum.beforeSmoothing) &&
                    parentTrace.GroupDelay.IsOn)
                {
                    stop = parentTrace.GroupDelay.DisplayStop;
                }

                return stop;
            }
        }

        /// <summary>
        /// Smoothing processing function.  Overrides base oprocessing function.
        /// </summary>
        public override void PerformProcessing()
        {            
            try
            {
                if (IsOn)
                {
                    // A window of 1 or 2 points, or one larger than the application's point count,
                    // leaves the data unsmoothed. The display range is then just the process
                    // range.
                    if (SmoothingPoints > 2 &&
                        SmoothingPoints <= ProcessingParams.ApplicationNumPoints)
                    {
                        // The memory buffer is smoothed over its full length in one call. Its
                        // start and stop outputs are thrown away so they do not overwrite the
                        // displayed range.
                        if (Parent.RegenerateMemoryTrace)
                        {
                            // perform smoothing on the hidden buffer to avoid problems
                            // if the user switches memory display modes.
                            // perform smoothing on all the points so the delay and offset
                            // will stay the same.
                            // Note, we can't call PerformSmoothing 4 times because delay and offset
                            // might have changed between the calls, resulting in smoothing between points
                            // that haven't been calculated yet.
                            List<FloatComplex> memoryBuf = Parent.MemoryInOutBuf;
                            int zero = 0;
                            int stop = (memoryBuf.Count - 1);
                            int startNotUsed = 0;
                            int stopNotUsed = 0;
                            ChannelComponents.BaseCalModule.PerformSmoothing((int)Parent.TraceNum,
                                                           ref startNotUsed, ref stopNotUsed,
                                                           zero, stop, memoryBuf, memoryBuf);
                            // The live trace is smoothed afterwards over the process range, and
                            // this call alone sets displayStart and displayStop.
                            ChannelComponents.BaseCalModule.PerformSmoothing((int)Parent.TraceNum,
                                                               ref displayStart, ref displayStop,
                                                               StartProcessIndex, StopProcessIndex,
                                                               IsGroupDelayBeforeSmoothing);
                                                        
                        }
                        else
                        {
                            ChannelComponents.BaseCalModule.PerformSmoothing((int)Parent.TraceNum,
                                                       ref displayStart, ref displayStop,
                                                       StartProcessIndex, StopProcessIndex,
                                                               IsGroupDelayBeforeSmoothing);
                            
                        }
                    }
                    else
                    {
                        // When smoothing is off, displayStart and displayStop keep their values
                        // from the last run.
                        displayStart = StartProcessIndex;
                        displayStop = StopProcessIndex;
                    }
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog(
               "Exception caught in Processing of Smoothing.", ex);
            }
        }

        /// <summary>
        /// Property for the display start index. Only set by the smoothing
        /// class itself.
        /// </summary>
        public int DisplayStart
        {
            get
            {
                return displayStart;
            }
            internal set
            {
                displayStart = value;
            }
        }

        /// <summary>
        /// Property for the display stop index. Only set by the smoothing
        /// class itself.
        /// </summary>
        public int DisplayStop
        {
            get
            {
                return displayStop;
            }
            internal set
            {
                displayStop = value;
            }
        }

        public List<FloatComplex> SmoothingBuffer
        {
            get
            {
                return smoothingBuffer;
            }
            internal set
            {
                smoothingBuffer = value;
            }
        }

        #endregion Public Properties
    }

    /// <summary>
    /// Trace Conversion post processing.  Inherits from 
    /// <see cref="PostProcessingControlBase">PostProcessingControlBase</see>.
    /// Performs normalization, conversion and memories.
    /// </summary>
    [Serializable]
    internal class TraceConversion : PostProcessingControlBase, ITraceConversion, ISerializable
    {
        #region event declarations
        public event EventHandler ConversionTypeChangedEvent;
        public event EventHandler ConversionModeChangedEvent;
        #endregion

        #region private variable declarations
        private bool conversionMode;
        /// <summary>
        /// inverse is the default here and in SetToDefault.
        /// </summary>
        private TraceConversionEnum conversionType = TraceConversionEnum.inverse;
        private TraceEnum traceNum;        
        private IIParentTrace parent;
        #endregion

        #region properties

        // process related properties:

        internal IIParentTrace Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }
        
        /// <summary>
        /// property that points to the in/out buffer  in the trace class. Since we
        /// are performing the post processing on the trace class itself, we are
        /// simply pointing to its already processed buffer.  
        /// </summary>
        public List<FloatComplex> RawData
        {
            get
            {
                return Parent.InOutData; 
            }
        }

        /// <summary>
        /// Property that returns the Trace's raw memory buffer.
        /// </summary>
        public List<FloatComplex> MemoryInOutData
        {
            get
            {
                return Parent.MemoryInOutBuf;
            }
        }
        /// <summary>
        /// TraceNumber property.  If you need to know the TraceNumber of the current Trace object.
        /// </summary>
        public TraceEnum TraceNum
        {
            get
            {
                return traceNum;
            }
            internal set
            {
                traceNum = value;
            }
        }
        #endregion properties


        #region Public Functions
        /// <summary>
        /// Trace Conversion class constructor
        /// </summary>
        /// <param name="id">Trace to conversion</param>
        public TraceConversion(TraceEnum id, IIActionClass action, IIParentTrace parent) 
            : base(action)
        {
            this.traceNum = id;
            this.Parent = parent;
            // A change of type or mode queues reprocessing, while PerformProcessing edits the
            // parent's in/out buffer in place.
            IsATraceProcessing = true;     
        }

        /// <summary>
        /// serialization constructor
        /// </summary>
        /// <param name="info">Serialize info class</param>
        /// <param name="context">Streaming Context</param>
        private TraceConversion(SerializationInfo info, StreamingContext context)           
        {
            try
            {
                conversionMode = info.GetBoolean("ConversionMode");
                // The enum is stored as an object, so GetValue needs the type to read it back.
                conversionType = (TraceConversionEnum)info.GetValue
                    ("ConversionType", typeof(TraceConversionEnum));
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Deserialization of TraceConversion", ex);
                throw ex;
            }
        }

        /// <summary>
        /// GetObjectData serialization function
        /// </summary>
        /// <param name="info">Serialization Info</param>
        /// <param name="context">Streaming Context</param>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("ConversionMode", conversionMode);
                info.AddValue("ConversionType", conversionType);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of TraceConversion", ex);
                throw ex;
            }
        }

        /// <summary>
        /// No queue is requested here, so a cloned state that is on takes effect only on the next
        /// processing pass.
        /// </summary>
        internal void InitializeFromClone(ITraceConversion clone)
        {
            conversionType = clone.ConversionType;
            conversionMode = clone.ConversionMode;
            if (this.ConversionTypeChangedEvent != null)
                this.ConversionTypeChangedEvent(this, new ThreeParamEventArgs<TraceConversionEnum>(conversionType, ActionClass.ChannelNumber, ActionClass.AppName));
            if (this.ConversionModeChangedEvent != null)
                this.ConversionModeChangedEvent(this, new ThreeParamEventArgs<bool>(conversionMode, ActionClass.ChannelNumber, ActionClass.AppName));

        }

        /// <summary>
        /// Function to set to default
        /// </summary>
        internal void SetToDefault()
        {
            try
            {
                conversionMode = false;
                conversionType = TraceConversionEnum.inverse;
                if (this.ConversionTypeChangedEvent != null)
                    this.ConversionTypeChangedEvent(this, new ThreeParamEventArgs<TraceConversionEnum>(conversionType, ActionClass.ChannelNumber, ActionClass.AppName));
                if (this.ConversionModeChangedEvent != null)
                    this.ConversionModeChangedEvent(this, new ThreeParamEventArgs<bool>(conversionMode, ActionClass.ChannelNumber, ActionClass.AppName));
                
            }
            catch(Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in setToDefault of TraceConversion.", ex);
            }
        }

        #endregion Public Functions




        #region public properties

        /// <summary>
        /// Property to set the type of conversion to perform. This will call the calibration 
        /// buffer conversion with the opposite of the boolean value passed in.
        /// </summary>
        public TraceConversionEnum ConversionType
        {
            get
            {
                return conversionType;
            }
            set
            {
                conversionType = value;
                if (ConversionTypeChangedEvent != null)
                    ConversionTypeChangedEvent(this, new ThreeParamEventArgs<TraceConversionEnum>(conversionType, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                // A type change is reprocessed only while conversion is on; otherwise it is only
                // stored.
                if (ConversionMode)
                    AddToProcessQueue(false);
            }
        }
        /// <summary>
        /// Property that turns the Trace Conversion On or OFF
        /// </summary>
        public bool ConversionMode
        {
            get
            {
                return conversionMode;
            }
            set
            {
                try
                {
                    // Both turning on and turning off requeue processing, so the trace is rebuilt
                    // with or without the conversion.
                    if (conversionMode != value)
                    {
                        conversionMode = value;
                        //if off process no conversion, 
                        AddToProcessQueue(false);
                    }
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Error while changing conversion mode.", ex);
                    throw ex;
                }
                finally
                {
                    if (this.ConversionModeChangedEvent != null)
                        this.ConversionModeChangedEvent(this, new ThreeParamEventArgs<bool>(conversionMode, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
            }
        }

        #endregion public properties

        #region private functions


        /// <summary>
        /// Performs the selected conversion.
        /// </summary>
        private void PerformConversion()
        {
            switch (ConversionType)
            {
                case TraceConversionEnum.inverse:
                    GenerateInverse();
                    break;
                case TraceConversionEnum.zrefl:
                    GenerateZReflection();
                    break;
                case TraceConversionEnum.ztrans:
                    GenerateZTransmission();
                    break;
                case TraceConversionEnum.yrefl:
                    GenerateYReflection();
                    break;
                case TraceConversionEnum.ytrans:
                    GenerateYTransmission();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Performs the selected conversion on the Trace raw memory buffer.
        /// </summary>
        private void PerformMemoryConversion()
        {
            List<FloatComplex> memoryBuf = Parent.MemoryInOutBuf;
            int zero = 0;
            int stop = (memoryBuf.Count - 1);
            switch (ConversionType)
            {
                case TraceConversionEnum.inverse:
                    GenerateInverse(zero, stop, memoryBuf);
                    break;
                case TraceConversionEnum.zrefl:
                    GenerateZReflection(zero, stop, memoryBuf);
                    break;
                case TraceConversionEnum.ztrans:
                    GenerateZTransmission(zero, stop, memoryBuf);
                    break;
                case TraceConversionEnum.yrefl:
                    GenerateYReflection(zero, stop, memoryBuf);
                    break;
                case TraceConversionEnum.ytrans:
                    GenerateYTransmission(zero, stop, memoryBuf);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Perform the tracec conversion or memory trace conversion if needed.
        /// </summary>
        public override void PerformProcessing()
        {
            // Locks the live buffer object, so other code that locks the same list cannot change
            // it while it is converted. The memory buffer is converted under this same lock.
            lock (RawData)
            {
                if (ConversionMode)
                {
                    if (Parent.RegenerateMemoryTrace)
                    {
                        // The memory trace is converted over its full length, independent of the
                        // process range, so it matches the live trace whatever the memory display
                        // mode.
                        PerformMemoryConversion();
                        PerformConversion();
                    }
                    else
                    {
                        PerformConversion();
                    }
                }
            }
            
        }

        #region conversion

        /// <summary>
        /// Performs the Z Reflection conversion on the passed in buffer.
        /// </summary>
        /// <param name="start">Start index to perform conversion</param>
        /// <param name="stop">Stop index to perform conversion</param>
        /// <param name="buffToUse">buffer where conversion is performed</param>
        private void GenerateZReflection(int start, int stop, List<FloatComplex> buffToUse)
        {
            FloatComplex fifty = new FloatComplex((float)50.0, 0);
            for (int i = start; i <= stop; i++)
            {
                // Z = 50(1 + Γ)/(1 − Γ). For example, Γ = 0 gives 50 and Γ = 0.5 gives 150. A Γ of
                // 1 divides by zero in complex floats, so no exception is thrown.
                buffToUse[i] = fifty * (IntMTConstants.OneComplex + buffToUse[i])
                    / (IntMTConstants.OneComplex - buffToUse[i]);
            }
        }

        /// <summary>
        /// Performs the Z Reflection conversion in place.
        /// </summary>
        private void GenerateZReflection()
        {
            FloatComplex fifty = new FloatComplex((float)50.0, 0);
            for (int i = StartProcessIndex; i <= StopProcessIndex; i++)
            {
                RawData[i] = fifty * (IntMTConstants.OneComplex + RawData[i]) /
                             (IntMTConstants.OneComplex - RawData[i]);
            }
        }

        /// <summary>
        /// Performs the Y Reflection conversion on the passed in buffer.
        /// </summary>
        /// <param name="start">Start index to perform conversion</param>
        /// <param name="stop">Stop index to perform conversion</param>
        /// <param name="buffToUse">buffer where conversion is performed</param>
        private void GenerateYReflection(int start, int stop, List<FloatComplex> buffToUse)
        {
            FloatComplex fifty = new FloatComplex((float)50.0, 0);
            for (int i = start; i <= stop; i++)
            {
                // Y = (1/50)(1 − Γ)/(1 + Γ), the reciprocal of the Z reflection. Γ = 0 gives 0.02
                // and Γ = −1 divides by zero.
                buffToUse[i] = (IntMTConstants.OneComplex / fifty) *
                               (IntMTConstants.OneComplex - buffToUse[i]) / (IntMTConstants.OneComplex + buffToUse[i]);
            }
        }

        /// <summary>
        /// Performs the Y Reflection conversion in place.
        /// </summary>
        private void GenerateYReflection()
        {
            FloatComplex fifty = new FloatComplex((float)50.0, 0);
            for (int i = StartProcessIndex; i <= StopProcessIndex; i++)
            {
                RawData[i] = (IntMTConstants.OneComplex / fifty) * (IntMTConstants.OneComplex - RawData[i]) / 
                            (IntMTConstants.OneComplex + RawData[i]);
            }
        }

        /// <summary>
        /// Performs the Z Transmission conversion on the passed in buffer.
        /// </summary>
        /// <param name="start">Start index to perform conversion</param>
        /// <param name="stop">Stop index to perform conversion</param>
        /// <param name="buffToUse">buffer where conversion is performed</param>
        private void GenerateZTransmission(int start, int stop, List<FloatComplex> buffToUse)
        {
            FloatComplex two = new FloatComplex((float)2.0, 0);
            FloatComplex fifty = new FloatComplex((float)50.0, 0);
            for (int i = start; i <= stop; i++)
            {
                // Z = 2·50(1/S − 1). For example, S = 0.5 gives 100 and S = 1 gives 0.
                buffToUse[i] = two * fifty * (IntMTConstants.OneComplex / buffToUse[i] - IntMTConstants.OneComplex);
            }
        }

        /// <summary>
        /// Performs the Z Transmission conversion in place.
        /// </summary>
        private void GenerateZTransmission()
        {
            FloatComplex two = new FloatComplex((float)2.0, 0);
            FloatComplex fifty = new FloatComplex((float)50.0, 0);
            for (int i = StartProcessIndex; i <= StopProcessIndex; i++)
            {
                RawData[i] = two * fifty * (IntMTConstants.OneComplex / RawData[i] - IntMTConstants.OneComplex);
            }
        }

        /// <summary>
        /// Performs the Y Transmission conversion on the passed in buffer.
        /// </summary>
        /// <param name="start">Start index to perform conversion</param>
        /// <param name="stop">Stop index to perform conversion</param>
        /// <param name="buffToUse">buffer where conversion is performed</param>
        private void GenerateYTransmission(int start, int stop, List<FloatComplex> buffToUse)
        {
            FloatComplex two = new FloatComplex((float)2.0, 0);
            FloatComplex fifty = new FloatComplex((float)50.0, 0);
            for (int i = start; i <= stop; i++)
            {
                // Y = S/(1 − S)/(2·50). For example, S = 0.5 gives 0.01.
                buffToUse[i] = buffToUse[i] / (IntMTConstants.OneComplex - buffToUse[i]) / (two * fifty);
            }
        }

        /// <summary>
        /// Performs the Y Transmission conversion in place.
        /// </summary>
        private void GenerateYTransmission()
        {
            FloatComplex two = new FloatComplex((float)2.0, 0);
            FloatComplex fifty = new FloatComplex((float)50.0, 0);
            for (int i = StartProcessIndex; i <= StopProcessIndex; i++)
            {
                RawData[i] = RawData[i] / (IntMTConstants.OneComplex - RawData[i]) / (two * fifty);
            }
        }

        /// <summary>
        /// Performs the inverse conversion on the passed in buffer.
        /// </summary>
        /// <param name="start">Start index to perform conversion</param>
        /// <param name="stop">Stop index to perform conversion</param>
        /// <param name="buffToUse">buffer where conversion is performed</param>
        private void GenerateInverse(int start, int stop, List<FloatComplex> buffToUse)
        {
            for (int index = start; index <= stop; index++)
            {
                // A zero sample becomes a non-finite value rather than throwing, because the
                // division is done on complex floats.
                buffToUse[index] = IntMTConstants.OneComplex / buffToUse[index];
            }
        }

        /// <summary>
        /// Performs the inverse conversion in place.
        /// </summary>
        private void GenerateInverse()
        {
            for (int index = StartProcessIndex; index <= StopProcessIndex; index++)
            {
                RawData[index] = IntMTConstants.OneComplex / RawData[index];
            }
        }
        
        #endregion conversion
        #endregion private functions
    }
}
