namespace VallaLio.Impl
{
    using VallaLio.Impl.Validation;
    using ObneTec;
    using ObneTec.MTEnum;
    using ObneTec.VNAException;

    /// <summary>
    /// Represents the ApplicationBase Configuration parameters
    /// </summary>
    ///
    using System;


    /// <summary>
    /// Serialization is custom: only IF bandwidth, averaging, application name, sweep delay, sweep
    /// type and sweep time are stored, so data point counts, trace collection, validators and the
    /// owning application are not restored.
    /// </summary>
    [Serializable()]
    internal class AppConfig : IICommonAppConfig, System.Runtime.Serialization.ISerializable
    {
        #region Constructor
        /// <summary>
        /// Creates the instance of AppConfig
        /// </summary>
        /// <param name="appBase">Constructor of application associated with this AppConfig object</param>
        public AppConfig(ApplicationBase appBase)
        {
            // The enum and numeric IF bandwidth start in step at 1 kHz, the preset's bandwidth,
            // which lies in every model's range.
            this.iFBW = IFBWEnum.IFBW_ONE_KHZ;
            this.iFBWVal = 1000;
            this.appBase = appBase;
        }
        #endregion

        #region Deserialization support
        /// <summary>
        /// Constructor for AppConfig
        /// </summary>
        /// <param name="info">Serialization Info object</param>
        /// <param name="context">Serialization Context</param>
        private AppConfig(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // Keys must match those written by GetObjectData; a missing key makes the reader
            // throw, which is logged and rethrown.
            try
            {
                this.iFBWVal = info.GetDouble("IfbwVal");
                this.iFBW = (IFBWEnum)info.GetValue("IFBWEnum", typeof(IFBWEnum));
                this.averaging = (IAveraging)info.GetValue("Averaging", typeof(IAveraging));
                this.appName = (ApplicationEnum)info.GetValue("AppName", typeof(ApplicationEnum));
                this.sweepDelay = info.GetSingle("SweepDelay");
                this.activeSweepType = (SweepTypeEnum)info.GetValue("SweepType", typeof(SweepTypeEnum));
                this.sweepTime = (ISweepTime)info.GetValue("SweepTime", typeof(ISweepTime));
            }
            catch (Exception exception)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Deserialization of AppConfig.", exception);
                throw exception;
            }
        }
        #endregion

        #region Seriazation Implementation
        /// <summary>
        /// Do the serialization of the object
        /// </summary>
        /// <param name="info">SerializationInfo object</param>
        /// <param name="context">Context of the serialization</param>
        void System.Runtime.Serialization.ISerializable.GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                info.AddValue("IfbwVal", this.iFBWVal);
                info.AddValue("IFBWEnum", this.iFBW);
                info.AddValue("Averaging", this.averaging);
                info.AddValue("AppName", this.appName);
                info.AddValue("SweepDelay", this.sweepDelay);
                info.AddValue("SweepType", this.activeSweepType);
                info.AddValue("SweepTime", this.sweepTime);
            }
            catch (Exception exception)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of AppConfig.", exception);
                throw exception;
            }
        }
        #endregion

        #region Private memebers
        /// <summary>
        /// Kept in step with iFBW; the IFBWVal setter writes both from one validation.
        /// </summary>
        private double iFBWVal;
        private IAveraging averaging;
        private IFBWEnum iFBW;
        /// <summary>
        /// A deserialized object never runs these initializers, so counts read 0 after restore
        /// until set again.
        /// </summary>
        private int dataPoints = 201;
        private int displayDataPoints = 201;
        private ApplicationEnum appName;
        /// <summary>
        /// Sweep Delay in seconds
        /// </summary>
        private float sweepDelay;
        /// <summary>
        /// Not assigned in the constructor; IFBW throws on a null validator, so one must be set
        /// before IFBW is written.
        /// </summary>
        private VallaLio.Impl.Validation.Validator<IFBWEnum> iFBWValidator;
        private ITraceCollection traceCollection;
        /// <summary>
        /// Not assigned in the constructor; IFBWVal throws on a null validator, so one must be set
        /// before IFBWVal is written.
        /// </summary>
        private VallaLio.Impl.Validation.IFBWNumValidator iFBWValValidator;
        private SweepTypeEnum activeSweepType;
        private ISweepTime sweepTime;
        /// <summary>
        /// May be null; the data point setters then skip notifying the owner.
        /// </summary>
        private ApplicationBase appBase;
        #endregion

        /// <summary>
        /// validator for ifbw used in algorithm
        /// </summary>
        internal VallaLio.Impl.Validation.Validator<IFBWEnum> IFBWValidator
        {
            get { return this.iFBWValidator; }
            set { this.iFBWValidator = value; }
        }

        /// <summary>
        /// validator for ifbw used in algorithm
        /// </summary>
        public VallaLio.Impl.Validation.IFBWNumValidator IFBWValValidator
        {
            get { return this.iFBWValValidator; }
            set { this.iFBWValValidator = value; }
        }

        /// <summary>
        /// Gets or sets the IF bandwidth of measurement
        /// </summary>
        public IFBWEnum IFBW
        {
            get { return this.iFBW; }
            set
            {
                // Starts at enum value 0 so that, if validation fails before writing, the finally
                // block stores 0.
                IFBWEnum validatedValue = (IFBWEnum) 0;
                    try
                    {
                        iFBWValidator.Validate(value, ref validatedValue);
                    }
                    catch (VNAArgumentException exception)
                    {
                        // Rethrowing this way resets the stack trace to this setter.
                        throw exception;
                    }
                    finally
                    {
                        // Runs even when validation throws, so a rejected value still overwrites
                        // the current bandwidth with whatever validatedValue holds.
                        this.iFBW = validatedValue;
                    }
            }
        }

        /// <summary>
        /// Gets or sets the IF bandwidth value
        /// </summary>
        public double IFBWVal
        {
            get { return this.iFBWVal; }
            set
            {

                // Fallbacks of 1 and 1 MHz reach the fields if validation throws before setting
                // the out values.
                Double ifbwValidatedVal = (Double)1;
                IFBWEnum ifbwValidatedEnum = (IFBWEnum)IFBWEnum.IFBW1MHz;
                {
                    try
                    {
                        this.iFBWValValidator.Validate(value, ref ifbwValidatedVal, ref ifbwValidatedEnum);
                    }
                    catch (VNAArgumentException exception)
                    {
                        throw exception;
                    }
                    finally
                    {
                        // Runs on failure too; both fields are written together so the numeric and
                        // enum bandwidth are always replaced as a pair.
                        this.iFBWVal = ifbwValidatedVal;
                        this.iFBW = ifbwValidatedEnum;
                    }
                }
            }
        }

        /// <summary>
        /// Loads or gets the ApplicationName
        /// </summary>
        public ApplicationEnum AppName
        {
            get { return this.appName; }
            set { this.appName = value; }
        }

        /// <summary>
        /// Gets or sets Sweep Delay in seconds associated with ApplicationBase
        /// </summary>
        public float SweepDelay
        {
            get { return sweepDelay; }
            set { sweepDelay = value; }
        }
        /// <summary>
        /// Gets or sets the number of readings to be averaged
        /// </summary>
        public IAveraging Averaging
        {
            get { return this.averaging; }
            set 
            { 
                this.averaging = value;
            }
        }

        /// <summary>
        /// Gets or sets the active sweep type for the vna application
        /// </summary>
        public SweepTypeEnum ActiveSweepType
        {
            get { return this.activeSweepType; }
            set { this.activeSweepType = value; }
        }

        /// <summary>
        /// Gets or sets the measured traceCollection to be acquired
        /// </summary>
        public ITraceCollection TraceCollection
        {
            get { return this.traceCollection; }
            set { this.traceCollection = value; }
        }

        /// <summary>
        /// Gets the sweep time object.
        /// </summary>
        public ISweepTime SweepTime
        {
            get
            {
                return sweepTime;
            }
            set
            {
                sweepTime = value;
            }
        }
        /// <summary>
        /// Property to inquire the app if the sweep mode is segmented
        /// </summary>
        public bool IsSegmentedSweepMode
        {
            get
            {
                bool isSegmentedMode = false;
                // Both segmented frequency and segmented power sweeps count; every other sweep
                // type is non-segmented.
                switch (activeSweepType)
                {
                    case SweepTypeEnum.SegmentedFrequencySweep:
                    case SweepTypeEnum.SegmentedPowerSweep:
                        {
                            isSegmentedMode = true;
                            break;
                        }
                    default:
                        {
                            isSegmentedMode = false;
                            break;
                        }
                }
                return isSegmentedMode;
            }
        }

        /// <summary>
        /// Property to inquire the app if the sweep mode is power sweep
        /// </summary>
        public bool IsPowerSweepMode
        {
            get
            {
                bool isPowerSweepMode = false;
                SweepTypeEnum localActiveSweepMode = activeSweepType;
                switch (localActiveSweepMode)
                {
                    // Only PowerSweep qualifies; PowerSweepSweptFreq is reported separately by
                    // IsPowerSweepSweptFreq.
                    case SweepTypeEnum.PowerSweep:
                            isPowerSweepMode = true;
                            break;
                    default:
                            isPowerSweepMode = false;
                            break;
                }
                return isPowerSweepMode;
            }
        }

        /// <summary>
        /// Property to inquire the app if the sweep mode is power sweep with swept frequency
        /// </summary>
        public bool IsPowerSweepSweptFreq
        {
            get
            {
                bool IsPowerSweepSweptFreq = false;
                SweepTypeEnum localActiveSweepMode = activeSweepType;
                switch (localActiveSweepMode)
                {
                    case SweepTypeEnum.PowerSweepSweptFreq:
                            IsPowerSweepSweptFreq = true;
                            break;
                    default:
                            IsPowerSweepSweptFreq = false;
                            break;
                }
                return IsPowerSweepSweptFreq;
            }
        }

        /// <summary>
        /// Gets or sets the data points for the trace used in the
        /// measurement wrapper
        /// </summary>
        public int DataPoints
        {
            get { return this.dataPoints; }
            set
            {
                // Zero or negative counts are replaced with 2 rather than rejected, e.g. -5
                // becomes 2; positive values have no upper bound here.
                if (value <= 0)
                {
                    value = 2;
                }
                this.dataPoints = value;
                // The owner is told after the new count is stored, so it reads the updated value.
                if (this.appBase != null)
                {
                    this.appBase.InformParentOfDataPointsChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the display data points for the trace used in the
        /// measurement wrapper
        /// </summary>
        public int DisplayDataPoints
        {
            get { return this.displayDataPoints; }
            set
            {
                
                // Same rule as DataPoints: zero or negative becomes 2.
                if (value <= 0)
                {
                    value = 2;
                }
                this.displayDataPoints = value;
                // Display changes notify the owner through their own callback, separate from
                // DataPoints.
                if (this.appBase != null)
                {
                    this.appBase.InformParentOfDisplayDataPointsChanged();
                }
            }
        }
        
    }
}
