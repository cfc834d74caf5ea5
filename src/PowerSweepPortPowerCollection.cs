/*
 * Holds the power-sweep settings of two ports and keeps them coupled when coupling is on. When one
 * port changes, its values are copied to the other port before the matching change event and a
 * general range-update event are raised. The class listens for coupling changes from the frequency
 * sweep's port collection and for reference attenuator changes on both system ports; on an
 * attenuator change it refreshes the current port's linear-cal target start power. Before the port
 * power lists are rebuilt, it picks the calibration index range and point count from the existing
 * power-sweep calibration and pushes that count into the linear power sweep. It also builds the
 * flat frequency and index lists for a power sweep, and binary-serializes the port list, the
 * current port and the coupling flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using VallaLio.Impl.PostProcessing;
using VallaLio.Impl.Sweep;
using VallaLio.Impl.ActionClass;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.Sweep;
using ObneTec.PostProcessing;

namespace VallaLio.Impl
{
    [Serializable]
    internal class PowerSweepPortPowerCollection : ISerializable, IPowerSweepPortPowerCollection
    {
        /// <summary>
        /// One entry per port, placed at the numeric value of its PortNumberEnum; the indexer,
        /// CurrentPort and handleCouplePowerItems all index it that way.
        /// </summary>
        private List<IPowerSweepPortPower> portPowers;
        private PortNumberEnum currentPortNum;
        private IIApplicationAccessPoint channelComponents;
        /// <summary>
        /// Filled by GenerateFreqList with one frequency per sweep point, plus a trailing -1
        /// marker.
        /// </summary>
        private List<double> freqList = new List<double>();
        /// <summary>
        /// Point indexes matching freqList entry for entry, with -1 as the last entry.
        /// </summary>
        private List<int> freqIndex = new List<int>();
        /// <summary>
        /// Set by InformClientOfSinglePowerValue; FindAppropIndexForCal prefers this port as the
        /// calibration port when it is valid for cal.
        /// </summary>
        private PortNumberEnum lastModifiedPort;
        private bool calIndexListCalculated;
        /// <summary>
        /// Inclusive positions in the calibration port's power list, chosen by
        /// FindAppropIndexForCal.
        /// </summary>
        private int calStrtIndex;
        private int calStopIndex;
        /// <summary>
        /// While true, a change on one port is copied to every other port before events are raised.
        /// </summary>
        private bool couplePwrItems = true;
        /// <summary>
        /// Pushed to each port by the NumPoints setter; GenerateFreqList uses it as the list length
        /// without the marker.
        /// </summary>
        private int numPoints = 50;
        /// <summary>
        /// Guards writes to lastModifiedPort.
        /// </summary>
        private object powerSweepSyncObject = new Object();
        /// <summary>
        /// Stride through the calibration index range when sweep points are counted; 1 uses every
        /// index.
        /// </summary>
        private int calDensity = 1;

        public event EventHandler<PortRelatedParamEventArgs<bool>> PortLinearCalModeEvent;
        public event EventHandler<PowerSweepEventArgs> PowerSweepRangeEvent;
        public event EventHandler<PortRelatedParamEventArgs<bool>> SinglePowerModeChangedEvent;
        public event EventHandler<PortRelatedParamEventArgs<float>> SinglePowerValueChangedEvent;
        public event EventHandler<PortRelatedParamEventArgs<float>> PowerOffsetChangedEvent;
        public event EventHandler<PortRelatedParamEventArgs<float>> StepSizeChangedEvent;
        /// <summary>
        /// Raised with null event args after setting changes here, so listeners can recompute
        /// effective ranges.
        /// </summary>
        public event EventHandler UpdateEffRangeIfNeededEvent;
        public event EventHandler<ThreeParamEventArgs<PortNumberEnum>> CurrentPortChangeEvent;

        /// <summary>
        /// portPowers is not created here; it has to be assigned through PortPowers before any
        /// method that walks or indexes it.
        /// </summary>
        public PowerSweepPortPowerCollection(IIApplicationAccessPoint channelComponents)
        {
            this.ChannelComponents = channelComponents;
            ChannelComponents.LinearFrequencySweep.PortPowerCollection.CouplePowerItemsChangeEvent += PortPowerCollection_CouplePowerItemsChangeEvent;

            ISystemPortCollection pc = channelComponents.SysControl.SystemPortCollection;
            // Only ports 0 and 1 are wired; InitializeFromClone and SetToDefault use the same
            // fixed count of two.
            for (int port = 0; port < 2; port++)
            {
                pc[(PortNumberEnum)port].Attenuation.RefAttenuatorChangeEvent += Attenuation_RefAttenuatorChangeEvent;
            }
        }

        //Deserialization:
        private PowerSweepPortPowerCollection(SerializationInfo info, StreamingContext context)
        {
            // Restores only the three values written by GetObjectData; channelComponents and the
            // event subscriptions made by the public constructor are not set here.
            try
            {
                this.portPowers = (List<IPowerSweepPortPower>)info.GetValue("PowerSweepPortPowers", typeof(List<IPowerSweepPortPower>));
                this.currentPortNum = (PortNumberEnum)info.GetUInt16("CurrentPortNum");
                this.couplePwrItems = info.GetBoolean("Coupled");
            }
            catch (Exception e)
            {
                // The error is logged and then rethrown, so a failed load still fails for the
                // caller.
                MtELWrapper.WriteErrorToEventLog("Error in serialization of PowerSweepPortPower.", e);
                throw e;
            }
        }

        //Serialization:
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("PowerSweepPortPowers", this.portPowers);
                info.AddValue("CurrentPortNum", (int)this.currentPortNum);
                info.AddValue("Coupled", this.couplePwrItems);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of PowerSweepPortPower.", e);
                throw e;
            }
        }

        /// <summary>
        /// Copies the current port, the coupling flag and both ports' settings from another
        /// collection, then raises UpdateEffRangeIfNeededEvent once.
        /// </summary>
        internal void InitializeFromClone(IPowerSweepPortPowerCollection clone)
        {
            // Goes through the property, so CurrentPortChangeEvent fires only if the port differs.
            this.CurrentPortNum = clone.CurrentPortNum;
            // Assigned to the field rather than to CouplePwrItems, so no values are copied between
            // ports; each port takes its own values from the clone next.
            this.couplePwrItems = clone.IntSrcPowerIsCoupled;
            for (int port = 0; port < 2; port++)
            {
                ((PowerSweepPortPower)this.portPowers[port]).InitializeFromClone(clone[(PortNumberEnum)port]);
            }
            this.InformClientOfUpdateEvent();
        }

        /// <summary>
        /// Resets both ports, then marks PORT1 as both last modified and current; the coupling flag
        /// is left as it is.
        /// </summary>
        internal void SetToDefault()
        {
            for (int port = 0; port < 2; port++)
            {
                ((PowerSweepPortPower)this.portPowers[port]).SetToDefault();
            }
            this.LastModifiedPort = PortNumberEnum.PORT1;
            this.CurrentPortNum = PortNumberEnum.PORT1;
            if (this.UpdateEffRangeIfNeededEvent != null)
            {
                this.UpdateEffRangeIfNeededEvent(this, null);
            }
        }

        /// <summary>
        /// Returns at the first port found in single power mode; an empty list gives false.
        /// </summary>
        public bool AnyPortInSinglePower()
        {
            bool value = false;
            foreach (IPowerSweepPortPower port in this.PortPowers)
            {
                if (port.IsSinglePowerOn)
                {
                    value = true;
                    break;
                }
            }
            return value;
        }

        /// <summary>
        /// True as soon as any port is sweeping rather than in single power; an empty list gives
        /// false.
        /// </summary>
        public bool AnyPortInNonSinglePower()
        {
            bool value = false;
            foreach (IPowerSweepPortPower port in this.PortPowers)
            {
                if (!port.IsSinglePowerOn)
                {
                    value = true;
                    break;
                }
            }
            return value;
        }

        /// <summary>
        /// An empty list gives true, since no port fails the test.
        /// </summary>
        public bool AllPortInSinglePower()
        {
            bool value = true;
            foreach (IPowerSweepPortPower port in this.PortPowers)
            {
                if (!port.IsSinglePowerOn)
                {
                    value = false;
                    break;
                }
            }
            return value;
        }

        internal PortNumberEnum LastModifiedPort 
        {
            get { return this.lastModifiedPort; }
            // Writes are taken under powerSweepSyncObject; the getter reads without the lock.
            set 
            {
                lock (this.powerSweepSyncObject)
                {
                    this.lastModifiedPort = value;
                }
            }
        }

        private ILinearPowerSweep PowerSweep
        {
            get { return this.ChannelComponents.LinearPowerSweep; }
        }

        /// <summary>
        /// Runs on a reference attenuator change on either port. It updates the calibrator's
        /// corrected status and notifies range listeners, then sets the current port's linear-cal
        /// target start power. That power is the effective single power value in single power mode,
        /// otherwise the effective start power.
        /// </summary>
        private void Attenuation_RefAttenuatorChangeEvent(object sender, EventArgs e)
        {
            ((RFCalibrator)this.ChannelComponents.TrCalibrator).SetCalCorrectedStatus();
            if (this.UpdateEffRangeIfNeededEvent != null)
            {
                this.UpdateEffRangeIfNeededEvent(this, null);
            }
            //update the TargetStartPower value here
            if (this[this.CurrentPortNum].IsSinglePowerOn)
            {
                this[this.CurrentPortNum].LinearPowerCal.TargetStartPower = this[this.CurrentPortNum].EffSinglePowerValue;
            }
            else
            {
                this[this.CurrentPortNum].LinearPowerCal.TargetStartPower = this[this.CurrentPortNum].EffStartPower;
            }
        }

        /// <summary>
        /// Goes through CouplePwrItems, so switching coupling on also copies values across ports.
        /// </summary>
        private void PortPowerCollection_CouplePowerItemsChangeEvent(object sender, ThreeParamEventArgs<bool> e)
        {
            this.CouplePwrItems = e.ParamValue;
        }

        internal List<int> FreqIndexList
        {
            get { return this.freqIndex; }
            set { this.freqIndex = value; }
        }

        /// <summary>
        /// Setting it forwards the same count to each port; each entry must be a
        /// PowerSweepPortPower for the cast.
        /// </summary>
        internal int NumPoints
        {
            get { return this.numPoints; }
            set
            {
                this.numPoints = value;
                foreach (IPowerSweepPortPower port in this.PortPowers)
                {
                    ((PowerSweepPortPower)port).NumPoints = value;
                }
            }
        }

        /// <summary>
        /// Sets the linear power sweep's point count; any exception is logged and swallowed, so the
        /// caller sees no failure.
        /// </summary>
        internal void SetPowerSweepNumPoints(int numPoints)
        {
            try
            {
                this.ChannelComponents.LinearPowerSweep.NumPoints = numPoints;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetPowerSweepNumPoints.", ex);
            }
        }

        internal List<double> FreqList
        {
            get { return this.freqList; }
            set { this.freqList = value; }
        }

        /// <summary>
        /// This and the next two checks return at the first port whose flag is set, else false;
        /// each entry must be a PowerSweepPortPower.
        /// </summary>
        internal bool AnyPortUpdatePowerList()
        {
            bool value = false;
            foreach (IPowerSweepPortPower port in this.PortPowers)
            {
                if (((PowerSweepPortPower)port).UpdatePowerList)
                {
                    value = true;
                    break;
                }
            }
            return value;
        }

        internal bool AnyPortNeedToSendPowerList()
        {
            bool value = false;
            foreach (IPowerSweepPortPower port in this.PortPowers)
            {
                if (((PowerSweepPortPower)port).NeedToSendPowerList)
                {
                    value = true;
                    break;
                }
            }
            return value;
        }

        internal bool AnyPortNeedToSendPowerIndexList()
        {
            bool value = false;
            foreach (IPowerSweepPortPower port in this.PortPowers)
            {
                if (((PowerSweepPortPower)port).NeedToSendPowerIndex)
                {
                    value = true;
                    break;
                }
            }
            return value;
        }

        /// <summary>
        /// Each calibration port valid for cal is handed to the port with the same number; ports
        /// whose calibration entry is invalid are left untouched.
        /// </summary>
        internal void AssignCalibrationPorts(IRFPowerSweepPortPowerCollection calPorts, bool exactRange)
        {
            foreach (IRFPowerSweepPort calPort in calPorts)
            {
                if (calPort.ValidForCal)
                {
                    ((PowerSweepPortPower)this[calPort.PortNum]).AssignCalibrationPort(calPort, exactRange);
                }
            }
        }

        /// <summary>
        /// Every point of a power sweep uses one frequency, so the first NumPoints entries repeat
        /// FrequencyUsed with indexes 0 to NumPoints-1. Index NumPoints has to exist for the
        /// trailing marker, so the helpers are given NumPoints+1. With NumPoints 3 and frequency f,
        /// freqList becomes f, f, f, -1 and freqIndex becomes 0, 1, 2, -1.
        /// </summary>
        internal void GenerateFreqList()
        {
            ActionHelper.ComputeNewFreqListSize(this.NumPoints + 1, this.freqList);
            ActionHelper.ComputeNewFreqIndexListSize(this.NumPoints + 1, true, this.freqIndex);
            ActionHelper.ReinitializeList(this.freqIndex);
            for (int i = 0; i < this.numPoints; i++)
            {
                this.freqList[i] = this.PowerSweep.FrequencyUsed;
                this.freqIndex[i] = i;
            }

            // Last Frequency point is bogus in power sweep 
            this.freqList[this.numPoints] = -1.0;
            this.freqIndex[this.numPoints] = -1;
        }
        #region calStart
        /// <summary>
        /// FindAppropIndexForCal writes the indexes below but does not set this flag.
        /// </summary>
        public bool CalIndexListCalculated
        {
            get { return this.calIndexListCalculated; }
            set { this.calIndexListCalculated = value; }
        }

        public int CalStrtIndex
        {
            get { return this.calStrtIndex; }
            set { this.calStrtIndex = value; }
        }

        public int CalStopIndex
        {
            get { return this.calStopIndex; }
            set { this.calStopIndex = value; }
        }

        /// <summary>
        /// Updated in place by GetAppropDensity during FindAppropIndexForCal.
        /// </summary>
        public int CalDensity
        {
            get { return this.calDensity; }
            set { this.calDensity = value; }
        }

        /// <summary>
        /// Needs LinearPowerSweep to be the concrete LinearPowerSweep type.
        /// </summary>
        internal int LastNumPoints
        {
            get { return ((LinearPowerSweep)this.ChannelComponents.LinearPowerSweep).LastNumPoints; }
        }

        /// <summary>
        /// Chooses the calibration port, maps its start and stop power to calibration list
        /// positions, and counts sweep points over that range at the current density. It then
        /// reconfigures the linear power sweep with that count.
        /// </summary>
        internal void FindAppropIndexForCal()
        {
            try
            {
                // Acts only when a calibration is on, it was taken as a power sweep, and at least
                // one valid port of its setup is sweeping rather than in single power.
                if (this.Calibrator.CalStatus && this.Calibrator.ExistingCal.CalSweepType == SweepTypeEnum.POWER_SWEEP
                    && !this.RFPowerSetup.AllValidPortInSinglePower)
                {
                    bool doCal = false;
                    // Coupled ports share one range, so any port can supply it; uncoupled, the
                    // last changed port must itself be valid for cal.
                    if (this.couplePwrItems || this.RFPowerSetup.MustBeCoupled)
                    {
                        doCal = true;
                    }
                    else
                    {
                        if (this.LastModifiedPort != PortNumberEnum.NO_PORT && this.RFPowerSetup[this.LastModifiedPort].ValidForCal)
                        {
                            doCal = true;
                        }
                    }

                    if (doCal)
                    {
                        // Falls back to the first valid cal port when no port was recorded or the
                        // recorded one is not valid for cal.
                        PortNumberEnum currentCalPort = this.LastModifiedPort;
                        if (currentCalPort == PortNumberEnum.NO_PORT)
                        {
                            currentCalPort = this.FindAppropCalPort();
                        }
                        else
                        {
                            if (!this.RFPowerSetup[currentCalPort].ValidForCal)
                            {
                                currentCalPort = this.FindAppropCalPort();
                            }
                        }
                        IPowerSweepPortPower port = this[currentCalPort];
                        IRFPowerSweepPort rfPort = this.RFPowerSetup[currentCalPort];

                        // Adjusts calDensity in place from the calibration's temporary point count
                        // and the sweep's last point count.
                        HelperFunctions.GetAppropDensity(this.RFPowerSetup.TempNumPoints, this.LastNumPoints, ref this.calDensity);

                        // Nearest positions of the port's start and stop power in the
                        // calibration's power list, searching from position 0.
                        this.calStrtIndex = ActionHelper.FindClosestPositionalValue(port.StartPower, rfPort.PowerList, 0);
                        this.calStopIndex = ActionHelper.FindClosestPositionalValue(port.StopPower, rfPort.PowerList, 0);

                        // If Start and Stop are same, widen the range by one index.
                        if (this.calStrtIndex == this.calStopIndex)
                        {
                            // Widens downward when start is above 0, otherwise upward while stop
                            // is below the setup's NumPoints; start and stop both 0 with NumPoints
                            // 10 become 0 and 1.
                            if (this.calStrtIndex > 0)
                            {
                                this.calStrtIndex -= 1;
                            }
                            else if (this.calStopIndex < this.RFPowerSetup.NumPoints)
                            {
                                this.calStopIndex += 1;
                            }
                        }

                        ((RFPowerSweepPortPowerCollection)this.RFPowerSetup).TempNumPoints = this.calStopIndex - this.calStrtIndex + 1;
                        // Counts start, start+density and so on while not past stop, whereas
                        // TempNumPoints above keeps the full span. Start 2, stop 9 and density 3
                        // visit 2, 5 and 8, giving 3 points; density 1 gives stop-start+1.
                        int mid = this.calStrtIndex;
                        int numberOfPoints = 0;
                        for (numberOfPoints = 0; mid <= this.calStopIndex; mid += this.calDensity, numberOfPoints++) ;

                        // Sweep cannot be less than 2 points, force it
                        if (numberOfPoints < 2)
                        {
                            numberOfPoints = 2;
                        }

                        ((LinearPowerSweep)PowerSweep).ConfigureNewValues(numberOfPoints);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so GeneratePowerList still goes on to
                // rebuild each port's list.
                MtELWrapper.WriteErrorToEventLog("Exception caught in FindAppropIndexForCal.", ex);
            }
        }
        #endregion

        /// <summary>
        /// The calibration range and sweep point count are set first, so each port rebuilds its
        /// power list after the sweep is reconfigured.
        /// </summary>
        internal void GeneratePowerList()
        {
            this.FindAppropIndexForCal();
            foreach (IPowerSweepPortPower port in this.PortPowers)
            {
                ((PowerSweepPortPower)port).GeneratePowerList();
            }
        }

        /// <summary>
        /// Passes the same minimum and maximum to each port's validator.
        /// </summary>
        internal void SetValidatorSpec(float min, float max)
        {
            foreach (IPowerSweepPortPower port in this.PortPowers)
            {
                ((PowerSweepPortPower)port).SetValidatorSpec(min, max);
            }
        }

        internal bool CouplePwrItems
        {
            get { return this.couplePwrItems; }
            // Values are copied across ports only on a change from false to true.
            set { this.handleCouplePowerItems(value); }
        }

        #region IPowerSweepPortPowerCollection Members

        public bool IntSrcPowerIsCoupled
        {
            get { return this.CouplePwrItems; }
        }

        #endregion

        #region Private Methods
        private IRFCalibrator Calibrator
        {
            get { return this.ChannelComponents.TrCalibrator; }
        }

        private IRFPowerSweepPortPowerCollection RFPowerSetup
        {
            // Reading this needs TrCalibrator and its ExistingCal to be non-null.
            get { return this.ChannelComponents.TrCalibrator.ExistingCal.PowerSweepSetup; }
        }

        /// <summary>
        /// Returns the first port in the calibration setup marked valid for cal. It returns PORT1
        /// when the calibrator is null, no power-sweep calibration is on, or no port is valid.
        /// </summary>
        private PortNumberEnum FindAppropCalPort()
        {
            PortNumberEnum portToCal = PortNumberEnum.PORT1;
            if (this.Calibrator != null )
            {
                if (this.Calibrator.CalStatus && this.Calibrator.ExistingCal.CalSweepType == SweepTypeEnum.POWER_SWEEP)
                {
                    //pick the first port that is valid for cal
                    for (int port = 0; port < this.RFPowerSetup.MaxPorts; port++)
                    {
                        if (this.RFPowerSetup[(PortNumberEnum)port].ValidForCal)
                        {
                            portToCal = (PortNumberEnum)port;
                            break;
                        }
                    }
                }
            }
            return portToCal;
        }

        private void handleCouplePowerItems(bool value)
        {
            try
            {
                // Assigning the current value does nothing.
                if (this.couplePwrItems != value)
                {
                    // Switching off only stores the flag, and the ports keep their present values.
                    if (value)
                    {
                        // The first valid cal port is the source; its start, stop, step size,
                        // single power value and mode overwrite every other port.
                        PortNumberEnum portToCal = PortNumberEnum.PORT1;
                        portToCal = this.FindAppropCalPort();
                        IPowerSweepPortPower calPort = this.PortPowers[(int)portToCal];

                        foreach (IPowerSweepPortPower port in this.PortPowers)
                        {
                            if (port.PortNum != portToCal)
                            {
                                port.StartPower = calPort.StartPower;
                                port.StopPower = calPort.StopPower;
                                port.StepSize = calPort.StepSize;
                                port.SinglePowerValue = calPort.SinglePowerValue;
                                port.IsSinglePowerOn = calPort.IsSinglePowerOn;
                            }
                        }
                        if (this.UpdateEffRangeIfNeededEvent != null)
                        {
                            this.UpdateEffRangeIfNeededEvent(this, null);
                        }
                    }
                    // Stored after the copy, so couplePwrItems still reads false while the other
                    // ports are written.
                    this.couplePwrItems = value;
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed; if the copy throws, the flag keeps its old
                // value.
                MtELWrapper.WriteErrorToEventLog("Exception caught in handling coupleItems in PowerSweepPortPower", e);
            }
        }
        #endregion

        internal IIApplicationAccessPoint ChannelComponents
        {
            get { return this.channelComponents; }
            set { this.channelComponents = value; }
        }

        #region EventInformClient
        internal void InformClientOfUpdateEvent()
        {
            if (this.UpdateEffRangeIfNeededEvent != null)
            {
                this.UpdateEffRangeIfNeededEvent(this, null);
            }
        }

        /// <summary>
        /// The offset is not copied to other ports, even when coupled.
        /// </summary>
        internal void InformClientOfPowerOffset(PortRelatedParamEventArgs<float> param)
        {
            if (this.PowerOffsetChangedEvent != null)
            {
                this.PowerOffsetChangedEvent(this, param);
            }
            if (this.UpdateEffRangeIfNeededEvent != null)
            {
                this.UpdateEffRangeIfNeededEvent(this, null);
            }
        }

        /// <summary>
        /// Records the changed port and, when coupled, copies its single power value to the other
        /// ports. The change event fires after that copy, followed by the range update.
        /// </summary>
        internal void InformClientOfSinglePowerValue(PortRelatedParamEventArgs<float> param)
        { 
            // Recorded even when uncoupled, for use by FindAppropIndexForCal.
            this.LastModifiedPort = param.PortNumber;
            if (this.couplePwrItems)
            {
                // The source port is read before PortNumber is cleared, so the raised event
                // carries NO_PORT rather than one port.
                PortNumberEnum currentPort = param.PortNumber;
                IPowerSweepPortPower port = this.GetAppropriatePort(currentPort);
                param.PortNumber = PortNumberEnum.NO_PORT;
                foreach (IPowerSweepPortPower p in this.PortPowers)
                {
                    if(p.PortNum != currentPort) // Skip processing for last updated Port
                    ((PowerSweepPortPower)p).SetSinglePowerValue(port.SinglePowerValue);
                }
            }
            // Raised after the other ports are updated, so handlers see the coupled values.
            if (this.SinglePowerValueChangedEvent != null)
            {
                this.SinglePowerValueChangedEvent(this, param);
            }
            if (this.UpdateEffRangeIfNeededEvent != null)
            {
                this.UpdateEffRangeIfNeededEvent(this, null);
            }
        }

        /// <summary>
        /// Works like InformClientOfSinglePowerValue for the single power mode flag, but does not
        /// record LastModifiedPort.
        /// </summary>
        internal void InformClientOfSinglePowerMode(PortRelatedParamEventArgs<bool> param)
        {
            if (this.couplePwrItems)
            {
                PortNumberEnum currentPort = param.PortNumber;
                IPowerSweepPortPower port = this.GetAppropriatePort(currentPort);
                param.PortNumber = PortNumberEnum.NO_PORT;
                foreach (IPowerSweepPortPower p in this.PortPowers)
                {
                    if (p.PortNum != currentPort)
                    ((PowerSweepPortPower)p).SetIsSinglePower(port.IsSinglePowerOn);
                }
            }
            if (this.SinglePowerModeChangedEvent != null)
            {
                this.SinglePowerModeChangedEvent(this, param);
            }
            if (this.UpdateEffRangeIfNeededEvent != null)
            {
                this.UpdateEffRangeIfNeededEvent(this, null);
            }
        }

        internal void InformClientOfLCTargetStartPower(PortRelatedParamEventArgs<float> param)
        {
            // Only the named port is changed, and no event is raised.
            this[param.PortNumber].LinearPowerCal.TargetStartPower = param.ParamValue;
        }

        /// <summary>
        /// Returns null for NO_PORT or for a number at or past the end of the list.
        /// </summary>
        internal IPowerSweepPortPower GetAppropriatePort(PortNumberEnum num)
        {
            IPowerSweepPortPower port = null;
            if (num != PortNumberEnum.NO_PORT && (int)num < this.PortPowers.Count)
            {
                port = this[num];
            }
            return port;
        }

        internal void InformClientOfRangeChangeRelatedItems(PowerSweepEventArgs param)
        {
            // When coupled, the changed port's range is applied to each other port through
            // SetRange before the range event fires with NO_PORT.
            if (this.couplePwrItems)
            {
                PortNumberEnum currentPort = param.PortNumber;
                IPowerSweepPortPower port = this.GetAppropriatePort(currentPort);
                param.PortNumber = PortNumberEnum.NO_PORT;
                foreach (IPowerSweepPortPower p in this.PortPowers)
                {
                    if (p.PortNum != currentPort)
                    ((PowerSweepPortPower)p).SetRange(port);
                }
            }
            if (this.PowerSweepRangeEvent != null)
            {
                this.PowerSweepRangeEvent(this, param);
            }
            if (this.UpdateEffRangeIfNeededEvent != null)
            {
                this.UpdateEffRangeIfNeededEvent(this, null);
            }
        }

        /// <summary>
        /// The step size is not copied to other ports, even when coupled.
        /// </summary>
        internal void InformClientOfStepSizeChangeItems(PortRelatedParamEventArgs<float> param)
        {
            if (this.StepSizeChangedEvent != null)
            {
                this.StepSizeChangedEvent(this, param);
            }
            if (this.UpdateEffRangeIfNeededEvent != null)
            {
                this.UpdateEffRangeIfNeededEvent(this, null);
            }
        }

        internal void InformClientOfPortLinearCalChange(PortRelatedParamEventArgs<bool> param)
        {
            if (this.PortLinearCalModeEvent != null)
            {
                this.PortLinearCalModeEvent(this, param);
            }
        }
        #endregion
        #region interface IPowerSweepPortPowerCollection Members

        public List<IPowerSweepPortPower> PortPowers
        {
            get { return this.portPowers; }
            set { this.portPowers = value; }
        }

        public IPowerSweepPortPower this[PortNumberEnum key]
        {
            // The enum value is used directly as the list position.
            get { return this.PortPowers[(int)key]; }
            set { this.PortPowers[(int)key] = value; }
        }

        public IEnumerator<IPowerSweepPortPower> GetEnumerator()
        {
            return this.PortPowers.GetEnumerator();
        }

        public IPowerSweepPortPower CurrentPort
        {
            // Follows currentPortNum, so it changes whenever CurrentPortNum is set.
            get { return this.portPowers[(int)this.currentPortNum]; }
        }

        public PortNumberEnum CurrentPortNum
        {
            get { return this.currentPortNum; }
            set
            {
                // Assigning the same port does nothing; otherwise the field is updated and
                // CurrentPortChangeEvent carries the new port.
                if (value != this.currentPortNum)
                {
                    try
                    {
                    }
                    finally
                    {
                        this.currentPortNum = value;
                        if (this.CurrentPortChangeEvent != null)
                        {
                            this.CurrentPortChangeEvent(this, new ThreeParamEventArgs<PortNumberEnum>(value));
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Loads the calibration file into the linear power cal of the port named inside it, and
        /// returns that load's result.
        /// </summary>
        public bool LoadLinearCal(string filename)
        {
            //read port number from file and load into the proper port
            PortNumberEnum port=(PortNumberEnum) readPortNum(filename);

            return ((LinearPowerCal)this[port].LinearPowerCal).LoadCal(filename);
        }

        /// <summary>
        /// Returns the zero-based port number stored in the file, so a stored value of 2 gives port
        /// 1.
        /// </summary>
        private int readPortNum(string filename)
        {
            //get port number in cal
            System.Xml.XmlTextReader xmlReader = new System.Xml.XmlTextReader(filename);
            // With no resolver, external resources referenced by the file are not fetched.
            xmlReader.XmlResolver = null;
            // Moves to the first PortNum element anywhere in the document.
            xmlReader.ReadToFollowing("PortNum");

            int portNum = xmlReader.ReadElementContentAsInt() - 1;  //file content is stored as 1-based, convert to 0-based

            xmlReader.Close();
            return portNum;
        }
    }
}
