/*
 * Holds the settings of a power sweep: a point count, the CW frequency it runs at and a per-port
 * power collection. Setting NumPoints or FrequencyUsed first runs a Validator. A finally block
 * then stores the accepted value, pushes it into the collection, raises the validator's action
 * flag through the action class, signals a setting change and fires an event. Most members reach
 * system control, configuration and the calibrator through ActionClass.ChannelComponents, so
 * ActionClass and both validators must be assigned before the setters or SetToDefault run. Only
 * the point counts, frequency and collection are serialized.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters;

using ObneTec;
using ObneTec.Sweep;
using ObneTec.VNAException;
using ObneTec.MTEnum;
using ObneTec.PostProcessing;
using VallaLio.Impl.PostProcessing;
using VallaLio.Impl.ActionClass;
using VallaLio.Impl.Validation;

namespace VallaLio.Impl.Sweep
{
    [Serializable]
    class LinearPowerSweep : ILinearPowerSweep, ISerializable
    {
        #region Event Declaration
        /// <summary>
        /// Handlers are kept out of serialization, and GetObjectData does not write them either, so
        /// subscribers must attach again after a round trip.
        /// </summary>
        [field: NonSerializedAttribute()]
        public event EventHandler<ThreeParamEventArgs<Double>> PowerSweepFrequencyUseChangedEvent;
        [field: NonSerializedAttribute()]
        public event EventHandler<ThreeParamEventArgs<Int32>> PowerSweepNumPointsEvent;
        #endregion

        #region Private Member Field
        private Int32 numPoints;
        /// <summary>
        /// The NumPoints setter updates this together with numPoints, but ConfigureNewValues does
        /// not, so the two can differ after a clone or configuration update.
        /// </summary>
        private Int32 lastNumPoints;
        private Validator<Int32> numPointsValidator;
        private IPowerSweepPortPowerCollection powerSweepPortPowerCollection;
        private Double frequencyUsed;
        private Validator<Double> frequencyUsedValidator;
        private IIActionClass actionClass;
        #endregion

        #region Serialization
        public LinearPowerSweep()
        {
        }

        /// <summary>
        /// The keys must match GetObjectData. Validators and ActionClass are not restored here, so
        /// they have to be set before NumPoints, FrequencyUsed or SetToDefault are used.
        /// </summary>
        private LinearPowerSweep(SerializationInfo info, StreamingContext context)
        {
            try
            {
                this.numPoints = (int)info.GetValue("NumPoints", typeof(int));
                this.lastNumPoints = (int)info.GetValue("LastNumPoints", typeof(int));
                this.frequencyUsed = info.GetDouble("FrequencyUsed");
                this.powerSweepPortPowerCollection = (IPowerSweepPortPowerCollection)info.GetValue("PowerSweepPortPowerCollection",
                                                                               typeof(IPowerSweepPortPowerCollection));
            }
            catch (Exception errEx)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Deserialization of LinearPowerSweep.", errEx);
                throw errEx;
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("NumPoints", this.numPoints);
                info.AddValue("LastNumPoints", this.lastNumPoints);
                info.AddValue("FrequencyUsed", this.frequencyUsed);
                info.AddValue("PowerSweepPortPowerCollection", this.powerSweepPortPowerCollection);
            }
            catch (Exception errEx)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of LinearPowerSweep.", errEx);
                throw errEx;
            }
        }
        #endregion

        #region Internal/Publics
        /// <summary>
        /// Copies frequencyUsed directly, bypassing FrequencyUsedValidator, its action flag and its
        /// event. It then routes the point count through ConfigureNewValues, which skips validation
        /// but still updates the collection and flags. The clone's collection is copied into the
        /// existing concrete PowerSweepPortPowerCollection rather than replacing it, so that
        /// collection must already be in place.
        /// </summary>
        internal void InitializeFromClone(ILinearPowerSweep clone)
        {
            this.frequencyUsed = clone.FrequencyUsed;
            this.ConfigureNewValues(clone.NumPoints);

            IPowerSweepPortPowerCollection tempIn = clone.PowerSweepPortPowerCollection;
            PowerSweepPortPowerCollection newClone = (PowerSweepPortPowerCollection)this.powerSweepPortPowerCollection;
            newClone.InitializeFromClone(tempIn);
        }

        /// <summary>
        /// Resets port powers, then chooses a model-specific CW frequency and a point count through
        /// the validating setters, so values may be adjusted and events fire. For models other than
        /// the two listed, the frequency is left as it was.
        /// </summary>
        internal void SetToDefault()
        {
            ((PowerSweepPortPowerCollection)this.PowerSweepPortPowerCollection).SetToDefault();

            if (this.SysCtrl != null)
            {
                if (this.SysCtrl.RENROTIXModel == RENROTIXModel.VNA_20G)
                    this.FrequencyUsed = 300e3;
                else if (this.SysCtrl.RENROTIXModel == RENROTIXModel.VNA_40G)
                    this.FrequencyUsed = 10e6;
            }

            // Gives one point per dB from -20 up to MaxSrcPower, truncated to int. For example,
            // MaxSrcPower 10 gives (10 + 20) / 1 = 30 points. SysConfig goes through SysCtrl
            // without the null check used above, so this line needs SysCtrl to be present.
            this.NumPoints = (int)((this.SysConfig.MaxSrcPower - (-20f)) / 1f);
        }

        public List<int> FreqIndexList
        {
            get { return ((PowerSweepPortPowerCollection)this.PowerSweepPortPowerCollection).FreqIndexList; }
        }

        public List<double> FreqList
        {
            get { return ((PowerSweepPortPowerCollection)this.PowerSweepPortPowerCollection).FreqList; }
        }

        internal void GeneratePowerFreqList()
        {
            ((PowerSweepPortPowerCollection)this.PowerSweepPortPowerCollection).GenerateFreqList();
        }

        internal void UpdatePowerList()
        {
            ((PowerSweepPortPowerCollection)this.PowerSweepPortPowerCollection).GeneratePowerList();
        }

        internal Validator<Int32> NumPointsValidator
        {
            get { return this.numPointsValidator; }
            set { this.numPointsValidator = value; }
        }

        internal IIActionClass ActionClass
        {
            get { return this.actionClass; }
            set { this.actionClass = value; }
        }

        internal Validator<Double> FrequencyUsedValidator
        {
            get { return this.frequencyUsedValidator; }
            set { this.frequencyUsedValidator = value; }
        }

        internal Int32 LastNumPoints
        {
            get { return this.lastNumPoints; }
            set { this.lastNumPoints = value; }
        }

        /// <summary>
        /// This accessor, SysCtrl and SysConfig each dereference the one before, so all three need
        /// a non-null ActionClass.
        /// </summary>
        private IIApplicationAccessPoint ChannelComponents
        {
            get { return this.ActionClass.ChannelComponents; }
        }

        private ISystemControl SysCtrl
        {
            get { return this.ChannelComponents.SysControl; }
        }

        private ISystemConfiguration SysConfig
        {
            get { return this.SysCtrl.Configuration; }
        }

        #region Utility
        /// <summary>
        /// The count is replaced only in power-sweep mode, and only with an active power-sweep
        /// calibration whose ports are not all in single power. In that case it becomes the result
        /// of GetAppropNumPointWithDensity against the calibration's TempCalPoints; otherwise pt is
        /// returned unchanged.
        /// </summary>
        private int ValidateCalPoints(int pt)
        {
            int validPoint = pt;

            if (this.ChannelComponents.ApplicationConfiguration.IsPowerSweepMode)
            {
                IRFCalibrator rfCal = this.ActionClass.ChannelComponents.TrCalibrator;
                if (rfCal != null && rfCal.CalStatus && rfCal.ExistingCal.CalSweepType == SweepTypeEnum.PowerSweep
                    && !rfCal.ExistingCal.PowerSweepSetup.AllValidPortInSinglePower)
                {
                    validPoint = HelperFunctions.GetAppropNumPointWithDensity(rfCal.ExistingCal.TempCalPoints, pt);
                }
            }

            return validPoint;
        }

        /// <summary>
        /// One data point is accepted only in either power-sweep mode, and then only while the
        /// calibrator is in RF-cal state or the existing calibration has all valid ports in single
        /// power. Outside those modes the result is false.
        /// </summary>
        internal bool AllowOneDataPoint()
        {
            bool ret = false;

            if (this.ActionClass.ChannelComponents.ApplicationConfiguration.IsPowerSweepMode ||
                this.ActionClass.ChannelComponents.ApplicationConfiguration.IsPowerSweepSweptFreq)
            {
                if (this.ActionClass.ChannelComponents.TrCalibrator.InRFCalState)
                    ret = true;
                else if (this.ActionClass.ChannelComponents.TrCalibrator.ExistingCal.PowerSweepSetup.AllValidPortInSinglePower)
                    ret = true;
            }

            return ret;
        }
        #endregion
        #endregion


        #region Public Members
        public Int32 NumPoints 
        { 
            get { return this.numPoints; } 
            set 
            {
                Int32 validData = 0;
                try
                {
                    // The validator writes the accepted value into validData. Because the state
                    // update sits in finally, it runs even when an exception leaves this block,
                    // using whatever validData holds at that moment.
                    this.NumPointsValidator.Validate(value, ref validData);
                    // A value below 2 is raised to 2 before the throw, so finally commits 2 while
                    // the caller still receives the out-of-range exception. For example, setting 1
                    // without one-point permission leaves NumPoints at 2.
                    if (validData < 2 && !this.AllowOneDataPoint())
                    {
                        validData = 2;
                        throw new VNAArgumentException(ExceptionEnum.VNAArgument_ValueOutOfRange,
                                                       "Minimum numpoints allow is 2.", 
                                                       "Out of range.");
                    }

                    // An active calibration may adjust the count again to one matching its point
                    // density.
                    validData = this.ValidateCalPoints(validData);
                }
                catch (VNAArgumentException vnaEx)
                {
                    throw vnaEx;
                }
                catch (Exception errEx)
                {
                    // Any other exception is logged and not rethrown; finally then applies
                    // validData as it stood.
                    MtELWrapper.WriteErrorToEventLog("Exception caught when setting NumPoints in LinearPowerSweep.", errEx);
                }
                finally
                {
                    // Only a real change updates the collection, sets the action flag, resets DSP
                    // sync and signals a setting change. The event below fires on every set, so
                    // listeners receive the current count even when nothing changed.
                    if (this.numPoints != validData)
                    {
                        this.numPoints = validData;
                        this.lastNumPoints = validData;

                        ((PowerSweepPortPowerCollection)this.PowerSweepPortPowerCollection).NumPoints = validData;
                        this.ActionClass.ActionFlag.SetOn(this.NumPointsValidator.ValidationSpec.ActionNeeded);

                        this.ActionClass.ResetChannelInSyncWithDSP();
                        this.ActionClass.SettingChanges();
                    }

                    if (this.PowerSweepNumPointsEvent != null)
                        this.PowerSweepNumPointsEvent.Invoke(this, new ThreeParamEventArgs<Int32>(this.numPoints, 
                                                                                                  this.ActionClass.ChannelNumber, 
                                                                                                  this.ActionClass.AppName));
                }
            }
        }

        /// <summary>
        /// Finds the next larger count the calibration density permits. Starting at NumPoints + 1,
        /// it asks GetAppropNumPointWithDensity, using CalPoints, for each candidate below the
        /// validator's Max until one exceeds the current count. It then bumps that result by one if
        /// it does not map back to at least itself. Without a calibrator it returns NumPoints + 1;
        /// for example, 10 gives 11.
        /// </summary>
        Int32 ILinearPowerSweep.NumPowerPointsIncr
        {
            get 
            {
                IRFCalibrator rfCal = this.ActionClass.ChannelComponents.TrCalibrator;
                Int32 curValidNumPt = this.NumPoints;
                Int32 retNumPt = this.NumPoints + 1;
                for (Int32 i = curValidNumPt + 1; i < this.NumPointsValidator.ValidationSpec.Max; i++)
                {
                    if (rfCal != null)
                    {
                        retNumPt = HelperFunctions.GetAppropNumPointWithDensity(rfCal.ExistingCal.CalPoints, i);
                        if (retNumPt > curValidNumPt)
                        {
                            Int32 extraTest = HelperFunctions.GetAppropNumPointWithDensity(rfCal.ExistingCal.CalPoints, retNumPt);
                            if (extraTest >= retNumPt)
                                break;
                            else
                                retNumPt++;
                            break;
                        }
                    }
                }

                // A result equal to Max is pushed to Max + 1.
                if (retNumPt == this.NumPointsValidator.ValidationSpec.Max)
                    retNumPt++;

                return retNumPt;
            }
        }

        /// <summary>
        /// Works like the increment but downward. It starts at NumPoints - 1 and continues while
        /// above the validator's Min; without a calibrator it returns NumPoints - 1.
        /// </summary>
        Int32 ILinearPowerSweep.NumPowerPointsDecr
        {
            get
            {
                IRFCalibrator rfCal = this.ActionClass.ChannelComponents.TrCalibrator;
                Int32 curValidNumPt = this.NumPoints;
                Int32 retNumPt = this.NumPoints - 1;
                for (Int32 i = curValidNumPt - 1; i > this.NumPointsValidator.ValidationSpec.Min; i--)
                {
                    if (rfCal != null)
                    {
                        retNumPt = HelperFunctions.GetAppropNumPointWithDensity(rfCal.ExistingCal.CalPoints, i);
                        if (retNumPt < curValidNumPt)
                        {
                            Int32 extraTest = HelperFunctions.GetAppropNumPointWithDensity(rfCal.ExistingCal.CalPoints, retNumPt);
                            if (extraTest >= retNumPt)
                                break;
                            else
                                retNumPt++;
                            break;
                        }
                    }
                }

                // A result equal to Min is moved to Min - 1.
                if (retNumPt == this.NumPointsValidator.ValidationSpec.Min)
                    retNumPt--;

                return retNumPt;
            }
        }

        public IPowerSweepPortPowerCollection PowerSweepPortPowerCollection 
        { 
            get { return this.powerSweepPortPowerCollection; }
            internal set { this.powerSweepPortPowerCollection = value; }
        }

        public ObneTec.MTEnum.SweepTypeEnum SweepType
        {
            get { return ObneTec.MTEnum.SweepTypeEnum.PowerSweep; }
        }

        public double FrequencyUsed
        {
            get { return this.frequencyUsed; }
            set 
            {
                Double validData = 0.0;
                try
                {
                    // The validator writes the accepted frequency into validData. On a
                    // VNAArgumentException, finally still runs with validData as the validator
                    // left it.
                    this.FrequencyUsedValidator.Validate(value, ref validData);
                }
                catch (VNAArgumentException vnaEx)
                {
                    throw vnaEx;
                }
                finally
                {
                    // A change informs the collection's clients, sets the action flag and signals
                    // a setting change. Unlike NumPoints, it does not reset DSP sync. The event
                    // fires on every set and carries validData.
                    if (validData != this.frequencyUsed)
                    {
                        this.frequencyUsed = validData;
                        if (this.PowerSweepPortPowerCollection != null)
                        {
                            ((PowerSweepPortPowerCollection)this.PowerSweepPortPowerCollection).InformClientOfUpdateEvent();
                        }

                        this.ActionClass.ActionFlag.SetOn(this.FrequencyUsedValidator.ValidationSpec.ActionNeeded);
                        this.ActionClass.SettingChanges();
                    }

                    if (this.PowerSweepFrequencyUseChangedEvent != null)
                        this.PowerSweepFrequencyUseChangedEvent.Invoke(this, 
                                                                       new ThreeParamEventArgs<Double>(validData, 
                                                                                                       this.ActionClass.ChannelNumber, 
                                                                                                       this.ActionClass.AppName));
                }            
            }
        }

        /// <summary>
        /// Start and Stop report powers, not frequencies: they read port one's start and stop power
        /// from the collection.
        /// </summary>
        public double Start 
        {
            get
            {
                double retVal =this.PowerSweepPortPowerCollection[PortNumberEnum.PortOne].StartPower;
                return retVal;
            }
        }

        public double Stop 
        { 
            get 
            {
                double retVal = this.PowerSweepPortPowerCollection[PortNumberEnum.PortOne].StopPower;
                return retVal;
            } 
        }
        #endregion

        #region Private Members
        protected IChannel WorkingChan
        {
            get 
            {
                // Looks up this sweep's channel by ActionClass.ChannelNumber; the cast to object
                // selects the collection's object-keyed indexer.
                return this.SysCtrl.ChannelCollection[(object)this.ActionClass.ChannelNumber];
            }
        }

        internal int MaxPointsAllow
        {
            get { return this.WorkingChan.MaxPointsAllow; }
        }

        /// <summary>
        /// Clamps the CW frequency into [msStart, msStop] through the validating setter, so flags
        /// and events fire and the validator may adjust the value. When clamping was needed it
        /// returns false with a warning text. For example, 5e6 with a range of 10e6 to 20e6 sets
        /// FrequencyUsed to 10e6 and returns false.
        /// </summary>
        public bool CheckIfSweepIsValid(double msStart, double msStop, ref string errorMsg)
        {
            bool ret = true;
            try
            {
                if (this.frequencyUsed < msStart)
                {
                    this.FrequencyUsed = msStart;
                    errorMsg = "CW frequency is out of MS band equation. Adjusting CW frequency.";
                    ret = false;
                }
                else if (this.frequencyUsed > msStop)
                {
                    this.FrequencyUsed = msStop;
                    errorMsg = "CW frequency is out of MS band equation. Adjusting CW frequency.";
                    ret = false;
                }
            }
            catch (VNAArgumentException vnaEx)
            {
                throw vnaEx;
            }

            return ret;
        }

        /// <summary>
        /// Posts the clamp warning to the client, plus a second warning when numPoints exceeds the
        /// channel's MaxPointsAllow, but leaves numPoints itself unchanged. Whenever it returns
        /// normally it returns true.
        /// </summary>
        public bool CheckSweepAllowWithMS(double msStart, double msStop)
        {
            bool ret = true;
            try
            {
                string errorMsg = "";
                ret = this.CheckIfSweepIsValid(msStart, msStop, ref errorMsg);

                if (ret == false)
                {
                    ChannelComponents.InformClientOfDisplayMessage(this.ActionClass.ChannelNumber, 
                                                                  errorMsg, 
                                                                  DisplayInfoType.Warning);
                }

                if (this.numPoints > this.MaxPointsAllow)
                {
                    ChannelComponents.InformClientOfDisplayMessage(this.ActionClass.ChannelNumber, 
                                                                  "Adjusting points to that allowed in Multiple Sources.", 
                                                                  DisplayInfoType.Warning);
                }

                ret = true;
            }
            catch (VNAArgumentException vnaEx)
            {
                throw vnaEx;
            }

            return ret;
        }

        /// <summary>
        /// These three queries each cast to the concrete PowerSweepPortPowerCollection and delegate
        /// to it.
        /// </summary>
        public bool AnyPortInSinglePower
        {
            get 
            { 
                return ((PowerSweepPortPowerCollection)this.powerSweepPortPowerCollection).AnyPortInSinglePower();
            }
        }

        public bool AnyPortInNonSinglePower
        {
            get
            {
                return ((PowerSweepPortPowerCollection)this.powerSweepPortPowerCollection).AnyPortInNonSinglePower();
            }
        }

        public bool AllPortInSinglePower
        {
            get
            {
                return ((PowerSweepPortPowerCollection)this.powerSweepPortPowerCollection).AllPortInSinglePower();
            }
        }

        /// <summary>
        /// Applies a point count without the validator, the minimum-of-two rule or any calibration
        /// adjustment. It also syncs ApplicationConfiguration.DataPoints but leaves lastNumPoints
        /// untouched. Its event is raised on every call, with arguments built from the count alone.
        /// </summary>
        internal void ConfigureNewValues(Int32 newPoints)
        {
            if (this.numPoints != newPoints)
            {
                this.numPoints = newPoints;
                if (this.ActionClass.ChannelComponents.ApplicationConfiguration.DataPoints != newPoints)
                {
                    this.ActionClass.ChannelComponents.ApplicationConfiguration.DataPoints = newPoints;
                }

                ((PowerSweepPortPowerCollection)this.PowerSweepPortPowerCollection).NumPoints = newPoints;
                this.ActionClass.ActionFlag.SetOn(this.NumPointsValidator.ValidationSpec.ActionNeeded);

                this.ActionClass.ResetChannelInSyncWithDSP();
                this.ActionClass.SettingChanges();
            }

            if (this.PowerSweepNumPointsEvent != null)
                this.PowerSweepNumPointsEvent.Invoke(this, 
                                                     new ThreeParamEventArgs<Int32>(this.numPoints));
        }
        #endregion
    }
}
