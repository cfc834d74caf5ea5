/*
 * Holds the per-port power settings of one channel, using the port number as the list position,
 * and keeps the ports consistent with each other and with the hardware attenuators. When coupling
 * is on, a source power or slope change on one port is copied to the other ports and reported to
 * listeners as a BOTH_PORT change. Effective power is recomputed from source power and the
 * reference attenuator whenever either changes. The port list and port-number validator are
 * assigned after construction through internal properties. Settings that affect sweeping raise
 * action flags on the channel's active action object so the sweep is reconfigured.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.Serialization;

using ObneTec;
using ObneTec.VNAException;
using ObneTec.Utilities;
using ObneTec.MTEnum;
using VallaLio.Impl.ActionClass;
using VallaLio.Impl.Validation;
using System.Runtime.CompilerServices;

namespace VallaLio.Impl
{
    [Serializable]
    internal class PortPowerCollection : IPortPowerCollection, ISerializable
    {
        /// <summary>
        /// Indexed by (int)PortNumberEnum; the public constructor does not create this list, so it
        /// must be assigned through PortPowers before the indexer, CurrentPort or any notifier
        /// runs.
        /// </summary>
        private List<IPortPower> portPowers;
        private PortNumberEnum currentPortNum;
        Validator<PortNumberEnum> currentPortNumberValidator;
        /// <summary>
        /// Static, so the re-entry guard in ChangeAttenuationWithCouple is shared by every instance
        /// in the process, not kept per channel.
        /// </summary>
        private static bool inMiddleOfCoupleAttenChange;

        /// <summary>
        /// Set by the public constructor but not restored by deserialization, so after loading it
        /// must be assigned through ChannelComponents before SysCtrl, ActionClass or CouplePwrItems
        /// are used.
        /// </summary>
        private IIApplicationAccessPoint channelComponents;
        private bool isPowerSlopeOn;


        public event EventHandler<ThreeParamEventArgs<bool>> CouplePowerItemsChangeEvent;
        /// <summary>
        /// NonSerialized keeps subscribers out of the stored state, so after deserialization these
        /// events start with no handlers.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<PortRelatedParamEventArgs<float>> PortEffectivePowerEvent;
        [field: NonSerialized]
        public event EventHandler<PortRelatedParamEventArgs<float>> PortSlopeEvent;
        [field: NonSerialized]
        public event EventHandler<PortRelatedParamEventArgs<float>> PortSourcePowerEvent;
        [field: NonSerialized]
        public event EventHandler<ThreeParamEventArgs<bool>> PortSlopeModeEvent;
        [field: NonSerialized]
        public event EventHandler<PortRelatedParamEventArgs<bool>> PortFlatnessCalModeEvent;

        private SystemControl SysCtrl
        {
            get
            {
                // Casts to the concrete SystemControl, so an access point returning another
                // implementation makes this throw InvalidCastException.
                return (SystemControl)ChannelComponents.SysControl;
            }
        }

        private ActionClass.IIActionClass ActionClass
        {
            get
            {
                // Looks up the action collection by this channel's number on each call, so it
                // follows whichever application action object is active at that moment.
                return SysCtrl.ActionCollectionInstance[this.ChannelComponents.ChanNum].ActiveAppActionObj;
            }
        }

        #region Constructor

        public PortPowerCollection(IIApplicationAccessPoint channelComponents)
        {
            this.channelComponents = channelComponents;

            // Subscribes to the reference attenuator change of each internal port at positions 0
            // to MaxInternalPortIntVal - 1, so moving an attenuator recomputes that port's
            // effective power; the deserialization constructor makes no such subscriptions.
            for (int i = 0; i < channelComponents.SysControl.Configuration.MaxInternalPortIntVal; i++)
            {
                channelComponents.SysControl.SystemPortCollection[(PortNumberEnum)i].Attenuation.RefAttenuatorChangeEvent += new EventHandler(Attenuation_RefAttenuatorChangeEvent);
            }
        }

        internal IIApplicationAccessPoint ChannelComponents
        {
            get { return this.channelComponents; }
            set { this.channelComponents = value; }
        }

        #endregion
        //#####################################################################################################
        #region //Serialization code
        PortPowerCollection(SerializationInfo info, StreamingContext context)
        {

            // calculateEffIfNeeded is not part of the stored data, so it is reset to true here;
            // couplePwrItems is then overwritten from the stream.
            this.couplePwrItems = true;
            this.calculateEffIfNeeded = true;
            try
            {
                this.portPowers = (List<IPortPower>)info.GetValue("PortPowers", typeof(List<IPortPower>));
                // Written by GetObjectData as an int and read back as UInt16, so the stored port
                // number must fit that range.
                this.currentPortNum = (PortNumberEnum)info.GetUInt16("CurrentPortNum");
                this.couplePwrItems = (bool)info.GetBoolean("CouplePwrItems");
                try
                {
                    // If the entry is absent, the exception is swallowed and isPowerSlopeOn keeps
                    // its default of false.
                    this.isPowerSlopeOn = info.GetBoolean("PowerSlopeMode");
                }
                catch (Exception)
                {
                    // Older cal files may not have this setting.
                }
            }
            catch (Exception e)
            {

                MtELWrapper.WriteErrorToEventLog("Error in serialization of PortPower.", e);
                // Logged and then rethrown, so a failed read still fails deserialization.
                throw;
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("PortPowers", this.portPowers);
                info.AddValue("CurrentPortNum", (int)this.currentPortNum);
                info.AddValue("CouplePwrItems", this.couplePwrItems);
                try
                {
                    info.AddValue("PowerSlopeMode", this.isPowerSlopeOn);
                }
                catch (Exception)
                {
                    // Do nothing here because it may not be unlocked.
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of PortPower.", e);
                throw;
            }
        }
        #endregion
        //#####################################################################################################
        #region // Initialize and SetToDefault
        internal void InitializeFromClone(IPortPowerCollection clone)
        {
            try
            {
                // Writes the field directly, bypassing the CouplePwrItems setter, so no values are
                // copied between ports and no coupling event is raised.
                this.couplePwrItems = clone.CouplePwrItems;
                // Goes through the CurrentPortNum setter, so the validator must already be
                // assigned, and CurrentPortChangeEvent fires if the port differs.
                this.CurrentPortNum = clone.CurrentPortNum;
                // Copies exactly positions 0 and 1 from the clone; any further ports in the list
                // are left unchanged.
                for (int p = 0; p < 2; p++)
                {
                    ((PortPower)this.portPowers[p]).InitializeFromClone(clone[(PortNumberEnum)p]);
                }
                this.isPowerSlopeOn = clone.IsPowerSlopeOn;
            }
            catch (Exception e)
            {
                // Failures are only logged, so the collection can be left partly copied.
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of PortPowerCollection.", e);
            }
        }

        internal void SetToDefault()
        {
            try
            {
                // Uses the property setters, so an active TR calibration can override coupling,
                // the change events fire, and IsPowerSlopeOn also flags the sweep for
                // reconfiguration.
                this.CouplePwrItems = true;
                this.CurrentPortNum = PortNumberEnum.PORT1;
                foreach (IPortPower p in this.PortPowers)
                {
                    ((PortPower)p).SetToDefault();
                }
                this.IsPowerSlopeOn = false;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetToDefault of PortPowerCollection.", e);
            }
        }
        #endregion
        //#######################################################
        #region internal operations
        internal IPortPower GetAppropriatePort(PortNumberEnum num)
        {
            IPortPower portnum = null;
            // Returns null for BOTH_PORT and for any number not below the list count, instead of
            // letting the indexer throw; for example, with two ports, index 2 gives null.
            if (num != PortNumberEnum.BOTH_PORT)
            {
                if ((int)num < this.portPowers.Count)
                {
                    portnum = this[num];
                }
            }
            return portnum;
        }

        internal void InformClientOfPortEffectivePowerChange(PortRelatedParamEventArgs<float> param)
        {
            if (this.PortEffectivePowerEvent != null)
            {
                this.PortEffectivePowerEvent(this, param);
            }
        }

        internal void InformClientOfSlopeChangeEvent(PortRelatedParamEventArgs<float> param)
        {
            // The changed port is looked up before its number is replaced by BOTH_PORT, so
            // listeners get a single all-ports notification carrying the source slope.
            if (this.couplePwrItems)
            {
                PortNumberEnum portNum = param.PortNumber;
                IPortPower source = this.GetAppropriatePort(portNum);
                param.PortNumber = PortNumberEnum.BOTH_PORT;
                foreach (IPortPower port in this.PortPowers)
                {
                    // The source port is skipped; each other port gets the slope through
                    // SetSlopeValue rather than through the Slope property.
                    if (port.PortNum != portNum)
                    {
                        ((PortPower)port).SetSlopeValue(source.Slope);
                    }
                }
            }

            if (this.PortSlopeEvent != null)
            {
                this.PortSlopeEvent(this, param);
            }
        }

        internal void InformClientOfPortSourcePowerEventChange(PortRelatedParamEventArgs<float> param)
        {
            // Recomputed first, while param.PortNumber still names the changed port rather than
            // BOTH_PORT.
            this.CalculateEffectivePower(param.PortNumber);

            if (this.couplePwrItems)
            {
                PortNumberEnum portNum = param.PortNumber;
                IPortPower source = this.GetAppropriatePort(portNum);
                param.PortNumber = PortNumberEnum.BOTH_PORT;
                foreach (IPortPower port in this.PortPowers)
                {
                    // Other ports take the source power via SetSrcPower; this method does not
                    // recalculate their effective power.
                    if (port.PortNum != portNum)
                    {
                        ((PortPower)port).SetSrcPower(source.SourcePower);
                    }
                }
            }

            if (this.PortSourcePowerEvent != null)
            {
                this.PortSourcePowerEvent(this, param);
            }
        }

        internal void InformClientOfPortFlatnessCalChange(PortRelatedParamEventArgs<bool> param)
        {
            // Force recalculation of the power.
            this.CalculateEffectivePower(param.PortNumber);
            if (this.PortFlatnessCalModeEvent != null)
            {
                this.PortFlatnessCalModeEvent(this, param);
            }
        }
        #endregion

        /// <summary>
        /// Exposes the backing list directly; replacing it changes what the indexer, the enumerator
        /// and CurrentPort see.
        /// </summary>
        internal List<IPortPower> PortPowers
        {
            get
            {
                return this.portPowers;
            }
            set
            {
                this.portPowers = value;
            }
        }

        /// <summary>
        /// Must be set before CurrentPortNum is given a new value, since the setter calls it
        /// without a null check.
        /// </summary>
        internal Validator<PortNumberEnum> CurrentPortNumberValidator
        {
            get
            {
                return this.currentPortNumberValidator;
            }
            set
            {
                this.currentPortNumberValidator = value;
            }
        }
        //######################################
        #region private internal operations
        private void CalculateEffectivePower(PortNumberEnum port, int attenVal)
        {
            try
            {
                // Cleared while ChangeAttenuationWithCouple copies attenuator settings across
                // ports, so each port's RefAttenuator change does not trigger a recomputation
                // mid-copy.
                if (this.calculateEffIfNeeded)
                {
                    // Uses the attenuator value passed in from the change event instead of reading
                    // the port's current RefAttenuator; an out-of-range port throws and is logged
                    // below.
                    IPortPower pp = this[port];
                    ((PortPower)pp).EffectivePower = ((PortPower)pp).CalculateEffectivePower(pp.SourcePower, attenVal);
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in call to CalculateEffectivePower of PowerPortCollection.", e);
            }
        }

        /// <summary>
        /// Works like the overload above but reads the port's own Attenuation.RefAttenuator, for
        /// changes that come from source power or flatness cal rather than from the attenuator.
        /// </summary>
        private void CalculateEffectivePower(PortNumberEnum port)
        {
            try
            {
                if (this.calculateEffIfNeeded)
                {
                    IPortPower pp = this[port];
                    int attenVal = pp.Attenuation.RefAttenuator;
                    ((PortPower)pp).EffectivePower = ((PortPower)pp).CalculateEffectivePower(pp.SourcePower, attenVal);
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in call to CalculateEffectivePower of PowerPortCollection.", e);
            }
        }

        private void Attenuation_RefAttenuatorChangeEvent(object sender, EventArgs e)
        {
            // Expects PortRelatedParamEventArgs<int> carrying the port and the new reference
            // attenuator value; any other argument type throws InvalidCastException here.
            PortRelatedParamEventArgs<int> param = (PortRelatedParamEventArgs<int>)e;
            this.CalculateEffectivePower(param.PortNumber, param.ParamValue);
        }
        #endregion

        #region public methods
        /// <summary>
        /// The enum value is used directly as the list position, so the key must lie from 0 to
        /// Count - 1.
        /// </summary>
        public IPortPower this[ObneTec.MTEnum.PortNumberEnum key]
        {
            get
            {
                return this.PortPowers[(int)key];
            }
            set
            {
                this.PortPowers[(int)key] = value;
            }
        }

        public IEnumerator<IPortPower> GetEnumerator()
        {
            return this.PortPowers.GetEnumerator();
        }

        public IPortPower CurrentPort
        {
            // Indexes with the stored port number, so it throws if currentPortNum is not a valid
            // list position.
            get { return PortPowers[(int)this.currentPortNum]; }
        }

        public PortNumberEnum CurrentPortNum
        {
            get
            {
                return this.currentPortNum;
            }
            set
            {
                // Assigning the current value does nothing and raises no event.
                if (value != currentPortNum)
                {
                    // The validator may rewrite backingStore through ref. Whatever it holds
                    // afterwards is stored in the finally block, even when Validate throws, and
                    // the change event is raised before the exception propagates.
                    PortNumberEnum backingStore = this.currentPortNum;
                    try
                    {
                        this.CurrentPortNumberValidator.Validate(value, ref backingStore);
                    }
                    catch (VNAArgumentException vEx)
                    {
                        throw vEx;
                    }
                    finally
                    {
                        this.currentPortNum = backingStore;
                        if (this.CurrentPortChangeEvent != null)
                        {
                            // The event carries the requested value, which can differ from the
                            // stored one if the validator changed it.
                            this.CurrentPortChangeEvent(this, new ThreeParamEventArgs<PortNumberEnum>(value));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the target port from the file, then hands the same file to that port's flatness
        /// calibration loader; the port's FlatTestPort must be a FlatTestPortCalibration.
        /// </summary>
        public bool LoadFlatnessCal(string filename)
        {
            PortNumberEnum portNum = (PortNumberEnum)readPortNum(filename);
            return ((FlatTestPortCalibration)this[portNum].FlatTestPort).LoadCal(filename);
        }

        private int readPortNum(string filename)
        {
            // We must read the port num in order to make sure the edgepoints are loaded up to the correct port.
            System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(filename);
            // With no resolver set, external DTDs and entities referenced by the file are not
            // fetched.
            reader.XmlResolver = null;
            // Only the first PortNum element in document order is used.
            reader.ReadToFollowing("PortNum");
            // The file numbers ports from 1, so a stored 2 becomes index 1, which serves as both
            // the enum value and the list position.
            int index = reader.ReadElementContentAsInt() - 1;
            reader.Close();
            return index;
        }

        #region CurrentPortChangeEvent
        public event EventHandler<ThreeParamEventArgs<PortNumberEnum>> CurrentPortChangeEvent;

        #endregion

        #region CouplePowerItem
        public bool CouplePwrItems
        {
            get
            {
                return this.couplePwrItems;
            }
            set
            {
                // On a TR sweep with an active calibration, the calibration overrides the request.
                // A cal that must be coupled forces true. A cal made with more than one port
                // forces MustBeCoupled, which is false on that branch, so coupling is turned off.
                // For example, a two-port cal with MustBeCoupled false turns a request for true
                // into false.
                if (ChannelComponents.TrCalibrator.CalStatus && ChannelComponents.ApplicationConfiguration.ActiveSweepType == SweepTypeEnum.TR )
                {
                    if (ChannelComponents.TrCalibrator.ExistingCal.PowerSweepSetup.MustBeCoupled)
                    {
                        value = ChannelComponents.TrCalibrator.ExistingCal.PowerSweepSetup.MustBeCoupled;
                    }
                    else if (ChannelComponents.TrCalibrator.ExistingCal.PowerSweepSetup.NumPortUsedDuringCal > 1)
                    {
                        value = ChannelComponents.TrCalibrator.ExistingCal.PowerSweepSetup.MustBeCoupled;
                    }
                }

                // Values are copied only when coupling switches from off to on; turning it off
                // leaves each port's settings as they are.
                if (this.couplePwrItems != value)
                {
                    this.couplePwrItems = value;
                    if (this.couplePwrItems)
                    {
                        // Position 0 is the source; every port whose PortNum is not PORT1 receives
                        // its source power, slope and flatness target power through the public
                        // setters.
                        IPortPower source = this.PortPowers[0];
                        foreach (IPortPower port in this.PortPowers)
                        {
                            if (port.PortNum != PortNumberEnum.PORT1)
                            {
                                port.SourcePower = source.SourcePower;
                                port.Slope = source.Slope;
                                port.FlatTestPort.TargetPower = source.FlatTestPort.TargetPower;
                            }
                        }
                    }
                }
                // Raised after every assignment, even when the value did not change, carrying the
                // value actually stored.
                if (this.CouplePowerItemsChangeEvent != null)
                    this.CouplePowerItemsChangeEvent(this, new ThreeParamEventArgs<bool>((bool)this.couplePwrItems));
            }
        }

        /// <summary>
        /// Field initializers run for both constructors; calculateEffIfNeeded is cleared only while
        /// ChangeAttenuationWithCouple copies attenuators.
        /// </summary>
        bool couplePwrItems = true;
        bool calculateEffIfNeeded = true;

        private void ChangeAttenuationWithCouple(PortNumberEnum port)
        {
            // The static guard stops nested calls, such as any made from handlers of the
            // attenuator changes below, from starting a second copy loop.
            if (!inMiddleOfCoupleAttenChange)
            {
                inMiddleOfCoupleAttenChange = true;
                IAttenuation att = this.SysCtrl.SystemPortCollection[port].Attenuation;
                this.calculateEffIfNeeded = false;
                // Copies the chosen port's four attenuator settings to positions 1 through
                // MaxInternalPortIntVal inclusive, which includes the source port when it lies in
                // that range.
                for (int i = 1; i < this.SysCtrl.Configuration.MaxInternalPortIntVal + 1; i++)
                {
                    PortNumberEnum here = (PortNumberEnum)i;
                    this.SysCtrl.SystemPortCollection[here].Attenuation.Attenuator3 = att.Attenuator3;
                    this.SysCtrl.SystemPortCollection[here].Attenuation.Attenuator4 = att.Attenuator4;
                    this.SysCtrl.SystemPortCollection[here].Attenuation.TestAttenuator = att.TestAttenuator;
                    this.SysCtrl.SystemPortCollection[here].Attenuation.RefAttenuator = att.RefAttenuator;
                }
                this.calculateEffIfNeeded = true;
                inMiddleOfCoupleAttenChange = false;
            }
        }
        #endregion

        #region IsPowerSlope
        public bool IsPowerSlopeOn
        {
            get
            {
                return isPowerSlopeOn;
            }
            set
            {
                try
                {
                    this.isPowerSlopeOn = value;
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in IsPowerSlopeOn.", e);
                }
                finally
                {
                    // Everything in this finally block runs on every assignment, including one
                    // that repeats the current value. Listeners are told the mode together with
                    // the channel number and application name.
                    if (this.PortSlopeModeEvent != null)
                    {
                        this.PortSlopeModeEvent(this, new ThreeParamEventArgs<bool>((bool)this.isPowerSlopeOn, this.channelComponents.ChanNum, this.channelComponents.ApplicationConfiguration.AppName));
                    }         
                    // Flags the active action object to stop and restart the sweep, resend the
                    // measurement configuration and power list, and rebuild the data buffer and
                    // slope list.
                    this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep
                                            | ActionBitField.Flag.SendMeasConfig | ActionBitField.Flag.SendPowerList
                                            | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.ReconfigureDataBuffer | ActionBitField.Flag.UpdatePwrSlopeList);
                    if (this.isPowerSlopeOn)
                    {
                        this.ActionClass.ActionFlag.SetOn( ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep
                                                    | ActionBitField.Flag.SendPowerList
                                                    | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.ReconfigureDataBuffer | ActionBitField.Flag.UpdatePwrSlopeList);
                    }
                    // Called last so the action object sees all the flags set above.
                    this.ActionClass.SettingChanges();
                }
            }
        }
        #endregion



        /// <summary>
        /// Each port builds its own slope list; every element must be a PortPower, or the cast
        /// throws.
        /// </summary>
        internal void GeneratePowerSlopeList()
        {
            foreach (IPortPower port in this.PortPowers)
            {
                ((PortPower)port).GeneratePowerSlopeList();
            }
        }

        /// <summary>
        /// Applies the same min and max power limits to every port's validator.
        /// </summary>
        internal void SetPowerValidationSpec(float min, float max)
        {
            foreach (IPortPower port in this.PortPowers)
            {
                ((PortPower)port).SetValidatorSpec(min, max);
            }
        }
        #endregion


    }
}
