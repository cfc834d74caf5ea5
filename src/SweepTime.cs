/*
 * Keeps one channel's sweep timing settings: sweep time value and mode, sweep delay and delay
 * type, and flags for showing sweep time markers, enabling sweep time and delay-per-point mode.
 * Each property setter stores its value and raises its own change event carrying the value, the
 * channel number and the application name taken from ActionClass. Most setters also mark an action
 * flag and call SettingChanges so the DSP side is reconfigured. UpdateSweepTime is the path for
 * sweep times computed by the DSP and only notifies. Serialization skips the events, ActionClass
 * and the model, so ActionClass must be assigned again after deserialization before any setter
 * that uses it runs.
 */
using System;
using System.Runtime.Serialization;
using System.Drawing;
using ObneTec.VNAException;
using VallaLio.Impl.ActionClass;
using ObneTec;

namespace VallaLio.Impl
{
    [Serializable]
    internal class SweepTime : ISweepTime, ISerializable
    {
        #region member variables

        /// <summary>
        /// Float upper bound for SweepDelay, compared against the rounded double; larger values are
        /// clamped to this and rejected with an exception.
        /// </summary>
        private const float SweepDelayMax = 40;         // the maximum delay cannot exceed 40 s 

        /// <summary>
        /// Backing delegate for SweepTimeChangeEvent; it is NonSerialized, like the six delegates
        /// below, so a deserialized instance has no subscribers until they register again.
        /// </summary>
        [NonSerialized]
        private EventHandler<ThreeParamEventArgs<double>> tr; //delegate for SweepTimeValue

        [NonSerialized]
        private EventHandler<ThreeParamEventArgs<MTEnum.SweepTimeType>> ts; //delegate for SweepTimeMode

        [NonSerialized]
        private EventHandler<ThreeParamEventArgs<MTEnum.SweepDelayType>> tt; //delegate for Sweep delay type

        [NonSerialized]
        private EventHandler<ThreeParamEventArgs<double>> tu; //delegate for Sweep delay 

        [NonSerialized]
        private EventHandler<ThreeParamEventArgs<bool>> tv; //delegate for DisplaySweepTimeOn

        [NonSerialized]
        private EventHandler<ThreeParamEventArgs<bool>> tx; //delegate for enable sweepTime 

        [NonSerialized]
        private EventHandler<ThreeParamEventArgs<bool>> ty; //delegate for enable DelayPerPoint mode 

        /// <summary>
        /// Field initializers also run before the serialization constructor, so this default holds
        /// until the stored "DelayType" overwrites it.
        /// </summary>
        MTEnum.SweepDelayType delayType = MTEnum.SweepDelayType.Measurement;           // by default , the delay type will be Measurement
        double sweepTimeValue;
        double smallestSweepTimeVal;
        double sweepDelay;

        bool displaySweepTimeOn;
        /// <summary>
        /// Number of decimal places SweepDelay keeps through Math.Round; it is not serialized, so
        /// it is 9 in every instance.
        /// </summary>
        int sweepDelayResolution = 9;
        /// <summary>
        /// In Minimum mode UpdateSweepTime accepts every DSP-computed value; in other modes it does
        /// so only when asked to.
        /// </summary>
        MTEnum.SweepTimeType sweepMode;   //stores the value of sweep mode

        /// <summary>
        /// Chooses which action flag SweepDelay, EnableSweepTime and EnableDelayPerPoint set; it is
        /// not serialized, so it is Unknown after deserialization, and with Unknown those setters
        /// call SettingChanges without setting any flag.
        /// </summary>
        MTEnum.NIVNAModel m_NIVNAModel = MTEnum.NIVNAModel.Unknown;

        /// <summary>
        /// Source of the channel number, application name and action flags used by the setters; not
        /// serialized and null until ActionClass is assigned.
        /// </summary>
        IIActionClass actionClass;

        // added in V1.4
        bool enableSweepTime;              // enable sweep time the flag value is set from the Dialog Box 

        // added and marked dirty in V1.5 -- starts .....
        bool enableDelayPerPoint;           // set sweep dealy per point mode.
        /// <summary>
        /// fire events to subscribers when values of sweep time are changed
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<double>> SweepTimeChangeEvent
        {
            // Synchronized locks on this instance, so concurrent add and remove calls cannot lose
            // each other's delegates; every event below uses the same pattern.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                tr += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                tr -= value;
            }
        }
        /// <summary>
        /// fire events to subscribers when value of sweep time mode is changed
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<MTEnum.SweepTimeType>> SweepTimeModeEvent
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                ts += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                ts -= value;
            }
        }

        /// <summary>
        /// fire events to subscribers when value of sweep Delay type is changed
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<MTEnum.SweepDelayType>> SweepDelayTypeEvent
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                tt += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                tt -= value;
            }
        }

        /// <summary>
        /// fire events to subscribers when value of sweep Delay itself is changed . It is independent of sweep Delay type and sweep hold values
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<double>> SweepDelayChangeEvent
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                tu += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                tu -= value;
            }
        }
        /// <summary>
        /// fire events to subscribers when state of displaySweepTimeOn is changed
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<bool>> DisplaySweepTimeChangeEvent
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                tv += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                tv -= value;
            }
        }

        /// <summary>
        /// fire events to subscribers when state of EnableSweepTime is changed
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<bool>> EnableSweepTimeChangeEvent
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                tx += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                tx -= value;
            }
        }

        /// <summary>
        /// fire events to subscribers when state of EnableDelayPerPoint is changed
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<bool>> DelayPerPointModeChangeEvent
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                ty += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                ty -= value;
            }
        }

        #endregion


        #region constructor
        // NON-Serializable
        public SweepTime()
        {
        }
        // Serializable
        // S if Serializableion of object starts
        public SweepTime(SerializationInfo info, StreamingContext context)
        {
            // Entries are read in the order GetObjectData writes them; a missing key among the
            // first six throws, the outer catch logs it, and that field and all later ones keep
            // their defaults.
            try
            {
                displaySweepTimeOn = info.GetBoolean("IsSweepTimeOn");
                sweepDelay = info.GetDouble("SweepDelay");
                // AddValue stored the enums as objects, so they are read back with GetValue and
                // cast.
                delayType = (MTEnum.SweepDelayType)info.GetValue("DelayType", typeof(MTEnum.SweepDelayType));
                sweepTimeValue = info.GetDouble("SweepTime");
                sweepMode = (MTEnum.SweepTimeType)info.GetValue("SweepMode", typeof(MTEnum.SweepTimeType));

                // added in version 1.4
                enableSweepTime = info.GetBoolean("EnableSweepTime");
                // added in version 1.5
                try
                {
                    // Read in its own try so a stream without this key still loads, leaving
                    // enableDelayPerPoint false.
                    enableDelayPerPoint = info.GetBoolean("EnableDelayPerPoint");
                }
                catch (Exception)
                { }


            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Deserialization of SweepTime", e);
            }
        }

        public void GetObjectData(SerializationInfo info,
                                    StreamingContext context)
        {
            // Only the seven setting values are written; ActionClass, NIVNAModel and the event
            // delegates are left out.
            try
            {
                info.AddValue("IsSweepTimeOn", displaySweepTimeOn);
                info.AddValue("SweepDelay", sweepDelay);
                info.AddValue("DelayType", delayType);
                info.AddValue("SweepTime", sweepTimeValue);
                info.AddValue("SweepMode", sweepMode);

                // added in version 1.4
                info.AddValue("EnableSweepTime", enableSweepTime);

                // added in version 1.5
                try
                {
                    info.AddValue("EnableDelayPerPoint", enableDelayPerPoint);
                }
                catch (Exception)
                { }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of ExtAnalogOut.", e);
            }
        }

        /// <summary>
        /// Copies another ISweepTime's settings. DisplaySweepTime and EnableSweepTime go through
        /// their setters, so they raise their events and EnableSweepTime also calls SettingChanges;
        /// the other fields are copied directly without events. DSPGenChannelConfig is then set and
        /// SettingChanges called once more. Any exception, such as a null ActionClass reached by
        /// EnableSweepTime, is logged and leaves the fields after it uncopied.
        /// </summary>
        internal void InitializeFromClone(ISweepTime clone)
        {
            try
            {
                DisplaySweepTime = clone.DisplaySweepTime;
                sweepDelay = clone.SweepDelay;
                delayType = clone.SweepDelayType;
                sweepTimeValue = clone.SweepTimeValue;
                sweepMode = clone.SweepTimeMode;
                EnableSweepTime = clone.EnableSweepTime;
                enableDelayPerPoint = clone.EnableDelayPerPoint;
                this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPGenChannelConfig);
                this.ActionClass.SettingChanges();
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of SweepTime.", e);
            }
        }

        /// <summary>
        /// Resets through the setters, so each raises its event and most call SettingChanges
        /// separately; enableDelayPerPoint is assigned directly and raises no event. SweepDelay's
        /// setter always uses ActionClass, so with ActionClass null the exception is logged here
        /// and the settings after SweepDelay keep their old values.
        /// </summary>
        internal void SetToDefault()
        {
            try
            {
                DisplaySweepTime = false;
                SweepDelay = 0;
                SweepDelayType = MTEnum.SweepDelayType.Measurement;
                SweepTimeValue = 0;
                SweepTimeMode = MTEnum.SweepTimeType.Minimum;
                EnableSweepTime = false;
                enableDelayPerPoint = false;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetToDefault of SweepTime.", e);
            }
        }
        #endregion


        #region public members
        /// <summary>
        /// Read by SweepDelay, EnableSweepTime and EnableDelayPerPoint to pick which action flag
        /// they set.
        /// </summary>
        public MTEnum.NIVNAModel NIVNAModel
        {
            get { return m_NIVNAModel; }
            set
            {
                m_NIVNAModel = value;
            }
        }
        /// <summary>
        /// IsSweepTimeOn-9-- If this property is true, Front panel displays "SWT" markers on measurement trace.
        /// When set to false the markers are removed.
        /// </summary>
        public bool DisplaySweepTime
        {
            get
            {
                return displaySweepTimeOn;
            }

            // Only notifies subscribers: it sets no action flag, does not call SettingChanges, and
            // touches ActionClass only when a subscriber exists.
            set
            {
                displaySweepTimeOn = value;
                // added in V2.5
                if (tv != null)
                {
                    tv(this, new ThreeParamEventArgs<bool>(displaySweepTimeOn, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
            }
        }

        /// <summary>
        /// For --SweepTime (Command 8)
        /// </summary>
        // V1.6 Update
        public double SweepTimeValue
        {
            get { return sweepTimeValue; }
            // The event and the DSPGenChannelConfig flag sit in finally and follow every
            // assignment regardless of model, so ActionClass must be non-null here.
            set
            {
                try
                {
                    sweepTimeValue = value;

                }
                catch (Exception e)
                { MtELWrapper.WriteErrorToEventLog("Error in SweepDelayType,", e); }
                finally
                {
                    // added in V1.7
                    if (tr != null)
                    {
                        tr(this, new ThreeParamEventArgs<double>(sweepTimeValue, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                    }
                    this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPGenChannelConfig);
                    this.ActionClass.SettingChanges();
                }
            }

        }
        // the below member function is needed, as the delegation won't work when the sweep time is calculated in DSP and string
        // is posted from DSP
        internal void UpdateSweepTime(double val, bool updateFlag)
        {
            // Always keeps the DSP value. Example: in Minimum mode val 0.25 becomes sweepTimeValue
            // and SweepTimeChangeEvent fires; in any other mode with updateFlag false only
            // smallestSweepTimeVal changes.
            smallestSweepTimeVal = val;            
            bool updateSweepTime = false;
            if (SweepTimeMode == MTEnum.SweepTimeType.Minimum)
            {
                updateSweepTime = true;
            }
            // this checks the MiddleTier setting , whether to update Sweeptime value or not
            else if (updateFlag)
            {
                updateSweepTime = true;
            }          

            // Writes the field rather than the SweepTimeValue property, so no action flag is set
            // and SettingChanges is not called; only subscribers hear of the new value.
            if (updateSweepTime)
            {
                sweepTimeValue = val;
                if (tr != null)
                {
                    tr(this, new ThreeParamEventArgs<double>(sweepTimeValue, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
            }
        }
        /// <summary>
        /// For --SweepTimeMode (Command 8)-
        /// Selection of minimum sweep time.
        /// </summary>
        public MTEnum.SweepTimeType SweepTimeMode
        {
            get { return sweepMode; }
            set
            {
                // Changing the mode does not recompute sweepTimeValue; it only decides whether
                // later UpdateSweepTime calls overwrite it.
                sweepMode = value;

                // added in V1.7
                if (ts != null)
                {
                    ts(this, new ThreeParamEventArgs<MTEnum.SweepTimeType>(sweepMode, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
                this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPGenChannelConfig);
                this.ActionClass.SettingChanges();
            }
        }

        /// <summary>
        /// For -- (Command 20).
        /// Gets or Sets the SweepDelayType.
        /// </summary>
        // added and marked  dirty in V1.5
        public MTEnum.SweepDelayType SweepDelayType
        {
            get { return delayType; }
            set
            {
                try
                {
                    // Any enum value is stored without checking; the event and DSPGenChannelConfig
                    // flag follow in finally.
                    delayType = value;
                }
                catch (Exception e)
                { MtELWrapper.WriteErrorToEventLog("Error in SweepDelayType,", e); }
                finally
                {
                    // added in V1.7
                    if (tt != null)
                    {
                        tt(this, new ThreeParamEventArgs<MTEnum.SweepDelayType>(delayType, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                    }
                    this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPGenChannelConfig);
                    this.ActionClass.SettingChanges();
                }
            }
        }

      

        /// <summary>
        /// For - SweepDelay (Command 20)
        /// </summary>
        public double SweepDelay
        {
            get { return sweepDelay; }
            set
            {

                try
                {
                    // Rounds to 9 decimals before the range check, so 40.0000000001 becomes 40 and
                    // is accepted, while 40.000000001 stays above the limit.
                    double val = Math.Round(value, sweepDelayResolution);
                    value = val;
                    // Out-of-range input is clamped before throwing: 45 stores 40, -0.5 stores 0,
                    // and the caller gets VNAArgumentOutOfRangeException in both cases.
                    if (value > SweepDelayMax)
                    {
                        sweepDelay = SweepDelayMax;
                        throw new VNAArgumentOutOfRangeException(ExceptionEnum.SweepDelayMaxLimitCrossed, "Sweep delay cannot exceed 40s.", "Out of Range.");
                    }
                    if (value < 0)
                    {
                        sweepDelay = 0;
                        throw new VNAArgumentOutOfRangeException(ExceptionEnum.SweepDelayMaxLimitCrossed, "Sweep delay cannot be negative.", "Out of Range.");
                    }
                    sweepDelay = value;
                }
                catch (VNAArgumentOutOfRangeException e)
                { throw e; }
                catch (Exception e)
                { MtELWrapper.WriteErrorToEventLog("Error in SweepDelayType,", e); }
                finally
                {
                    // added in V1.7
                    if (tu != null)
                    {
                        // Runs after a range exception as well, so subscribers see the clamped
                        // value and SettingChanges is called before the exception reaches the
                        // caller.
                        tu(this, new ThreeParamEventArgs<double>(sweepDelay, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                    }
                    // HP8753E marks the channel configuration and HP8720D the measurement
                    // configuration; any other model sets no flag but SettingChanges is still
                    // called.
                    if (m_NIVNAModel == MTEnum.NIVNAModel.HP8753E)
                    {
                        this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPGenChannelConfig);
                    }
                    else if (m_NIVNAModel == MTEnum.NIVNAModel.HP8720D)
                    {
                        this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPSendMeasurementConfigAction);
                    }
                    this.ActionClass.SettingChanges();

                }



            }
        }

        /// <summary>
        /// For -- EnableSweepTime.
        /// It enables the sweep time.
        /// </summary>
        // added and marked dirty - V1.5  
        public bool EnableSweepTime
        {
            get { return enableSweepTime; }
            set
            {
                try
                {
                    // Stored without checking; the event and the model-dependent flag follow in
                    // finally, as in SweepDelay.
                    enableSweepTime = value;

                }
                catch (VNAArgumentOutOfRangeException e)
                { throw e; }
                catch (Exception e)
                { MtELWrapper.WriteErrorToEventLog("Error in EnableSweepTime,", e); }
                finally
                {
                    // added in V1.7 
                    if (tx != null)
                    {
                        tx(this, new ThreeParamEventArgs<bool>(enableSweepTime, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                    }
                    if (m_NIVNAModel == MTEnum.NIVNAModel.HP8753E)
                    {
                        this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPGenChannelConfig);
                    }
                    else if (m_NIVNAModel == MTEnum.NIVNAModel.HP8720D)
                    {
                        this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPSendMeasurementConfigAction);
                    }
                    this.ActionClass.SettingChanges();

                }
            }
        }

        /// <summary>
        /// For -- To Enable the Sweep Delay Per Point mode. This is added in V1.5 .
        /// </summary>
        public bool EnableDelayPerPoint
        {
            get
            {
                return enableDelayPerPoint;
            }
            set
            {
                try
                {
                    enableDelayPerPoint = value;
                }
                catch (VNAArgumentOutOfRangeException e)
                { throw e; }
                catch (Exception e)
                { MtELWrapper.WriteErrorToEventLog("Error in EnableDelayPerPoint,", e); }
                finally
                {
                    // added in V2.5(Search)
                    if (ty != null)
                    {
                        // Built from ActionClass's channel number and application name, so
                        // ActionClass must be set even when only this flag changes.
                        ty(this, new ThreeParamEventArgs<bool>(enableDelayPerPoint, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                    }
                    if (m_NIVNAModel == MTEnum.NIVNAModel.HP8753E)
                    {
                        this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPGenChannelConfig);
                    }
                    else if (m_NIVNAModel == MTEnum.NIVNAModel.HP8720D)
                    {
                        this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPSendMeasurementConfigAction);
                    }
                    this.ActionClass.SettingChanges();
                }
            }
        }

        // added in V1.7
        public IIActionClass ActionClass
        {
            // Assigned by the owner after construction or deserialization; the setters read
            // ChannelNumber, AppName and ActionFlag from it without a null check.
            get { return actionClass; }
            set { actionClass = value; }
        }

        #endregion
    }
}
