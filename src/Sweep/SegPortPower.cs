using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using ObneTec;
using ObneTec.MTEnum;
using ObneTec.VNAException;
using VallaLio.Impl.ActionClass;


namespace VallaLio.Impl.Sweep
{   
    // It is a collection of all the output port's power setting for a sweep estimate.
    // serializable for session store
    // Right now all source power setting are grouped such that each port will always use the
    // first power setting in that group.  In the case of srcPwrSetting, it is the group for port1.
    //In the case of srcPwrSetting1, it is the the group for port2.
    [Serializable]
    internal class SegPortPowerCollection : ObneTec.Sweep.ISegPortPowerCollection
    {
        /// <summary>
        /// Indexed by PortNumberEnum cast to int, so entry i belongs to port i.
        /// </summary>
        private List<ObneTec.Sweep.ISegPortPower> portPowers;

        // Initiates SegPortPowerCollection object.  One SegPortPowerCollection object is used in each
        // FrequencySweepSegment; therefore, one SegPortPowerCollection object for each segment.
        // Each SegPortPowerCollection has list of parent SegPortPower objects for child SegPortPowerCollection objects (in segments)
        internal SegPortPowerCollection(int maxPorts, FrequencySweepSegment parent, IIApplicationAccessPoint appAP)
        {

            // Builds one SegPortPower per port from 0 to maxPorts - 1. A maxPorts of zero or less
            // yields an empty collection.
            portPowers = new List<ObneTec.Sweep.ISegPortPower>(maxPorts);
            for (PortNumberEnum i = 0; (int)i < maxPorts; i = i + 1)
            {
                ObneTec.Sweep.ISegPortPower power = new SegPortPower(i, parent, appAP);            
                portPowers.Add(power);
            }


        }

        // Initiates SegPortPowerCollection object.  One SegPortPowerCollection object is used in each
        // FrequencySweepSegment; therefore, one SegPortPowerCollection object for each segment.
        // Each SegPortPowerCollection has list of parent SegPortPower objects for child SegPortPowerCollection objects (in segments)
        internal SegPortPowerCollection(int maxPorts)
        {

            // Each SegPortPower built here has no controller, so it cannot read SysCtrl and its
            // power starts at 0 until set.
            portPowers = new List<ObneTec.Sweep.ISegPortPower>(maxPorts);
            for (PortNumberEnum i = 0; (int)i < maxPorts; i = i + 1)
            {
                ObneTec.Sweep.ISegPortPower power = new SegPortPower(i);
                portPowers.Add(power);
            }
        }

        // Initiates SegPortPowerCollection object.  One SegPortPowerCollection object is used in each
        // FrequencySweepSegment; therefore, one SegPortPowerCollection object for each segment.
        // Each SegPortPowerCollection has list of parent SegPortPower objects for child SegPortPowerCollection objects (in segments)
        internal SegPortPowerCollection(int maxPorts, FrequencySweepSegment parent, float min, float max)
        {

            portPowers = new List<ObneTec.Sweep.ISegPortPower>(maxPorts);
            for (PortNumberEnum i = 0; (int)i < maxPorts; i = i + 1)
            {
                ObneTec.Sweep.ISegPortPower power = new SegPortPower(i, parent, min, max);
                portPowers.Add(power);
            }


        }


        /// <summary>
        /// Every port starts at pwr and gets its own validator for min..max. No controller is set,
        /// so changes are not reported to any sweep.
        /// </summary>
        internal SegPortPowerCollection(int maxPorts, float pwr, float min, float max)
        {
            portPowers = new List<ObneTec.Sweep.ISegPortPower>(maxPorts);
            for (PortNumberEnum i = 0; (int)i < maxPorts; i = i + 1)
            {
                ObneTec.Sweep.ISegPortPower power = new SegPortPower(i, pwr, min, max);
                portPowers.Add(power);
            }
        }

        //------------------------------
        // Serialization
        //------------------------------

        protected SegPortPowerCollection(SerializationInfo info, StreamingContext context)
        {

            try
            {
                // A failed read is logged, and portPowers stays null, so a later indexer or
                // enumerator call would throw.
                portPowers = (List<ObneTec.Sweep.ISegPortPower>)info.GetValue("PortPowers", typeof(List<ObneTec.Sweep.ISegPortPower>));
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("error in Serialization of SegPortPowerCollection.", ex);
            }
        }

        // makes a serializable version of this object.
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("PortPowers", portPowers);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("error in GetObjectData of SegPortPowerCollection.cs", ex);
            }

        }

        //--------------------------
        // properties
        //--------------------------
        // indexer for port power objects in the list.  The key is the port enum.
        public ObneTec.Sweep.ISegPortPower this[PortNumberEnum key]
        {
            // Throws ArgumentOutOfRangeException for a port at or beyond the count given at
            // construction.
            get { return portPowers[(int)key]; }
            internal set { portPowers[(int)key] = value; }
        }

        // gets an enumerator of the list of port power.
        public IEnumerator<ObneTec.Sweep.ISegPortPower> GetEnumerator()
        {
            return portPowers.GetEnumerator();
        }

        // sets the validation spec for the port power objects in this collection.  This is used for
        // changing max/min cases for VNA1010 and VNA1020
        internal void SetPowerValidationSpec(float min, float max)
        {
            // Each entry must be a SegPortPower. Any other ISegPortPower implementation fails the
            // cast.
            foreach (ObneTec.Sweep.ISegPortPower power in portPowers)
            {
                ((SegPortPower)power).SetValidatorSpec(min, max);
            }
        }

    }   // end class


    //-------------------------------
    // power settings used for power estimates and flatness
    // Serializable for session store.
    //-------------------------------
    /// Has the power, attenuation, and port enum for the source powers
    /// On all nonmobius2 VNAs, there should be one setting per port
    // On nonM2 VNA, one power setting for each group of ports.  PortNumber for port one.
    [Serializable]
    internal class SegPortPower : ObneTec.Sweep.ISegPortPower
    {
        private float srcPower;
        private PortNumberEnum portNum;
        private FrequencySweepSegment controller;
        [NonSerialized]
        private VallaLio.Impl.Validation.Validator<float> powerValidator;
        [NonSerialized]
        private IIApplicationAccessPoint appAccessPoint;



        /// <summary>
        /// Lazily builds a validator from the system source-power limits. This requires a
        /// controller with a parent, since SysCtrl is reached through them.
        /// </summary>
        public VallaLio.Impl.Validation.Validator<float> PowerValidator
        {
            get
            {
                if (powerValidator == null)
                {
                    powerValidator = new Validation.RangeValidator<float>(
                        new Validation.ValidationSpec<float>(SysCtrl.Configuration.MinSrcPower, SysCtrl.Configuration.MaxSrcPower));
                }
                return powerValidator;
            }
            set { powerValidator = value; }
        }

        internal FrequencySweepSegment Controller
        {
            get { return controller; }
            set { controller = value; }
        }

        // in a semi-constructor.  Use this for native application set-up.
        internal SegPortPower(PortNumberEnum port, FrequencySweepSegment ctrl, IIApplicationAccessPoint appAP)
        {
            this.portNum = port;
            this.controller = ctrl;
            this.appAccessPoint = appAP;
            // not every port power has an AccessPt, and only the sweep will be talking to the power collection.
            ISystemConfiguration config = null;
            // Without an access point, no validator or default power is set: power stays 0 and the
            // validator is built lazily on first use.
            if (appAP != null)
            {
                config = appAP.SysControl.Configuration;
                if (powerValidator == null)
                {
                    powerValidator = new Validation.RangeValidator<float>(
                        new Validation.ValidationSpec<float>(config.MinSrcPower, config.MaxSrcPower));
                }
                srcPower = config.DfltSrcPower;
            }
        }

        // in a semi-constructor.  Use this for native application set-up
        internal SegPortPower(PortNumberEnum port, FrequencySweepSegment ctrl, float min, float max)
        {
            this.portNum = port;
            this.controller = ctrl;
            if (powerValidator == null)
            {
                powerValidator = new Validation.RangeValidator<float>(
                                    new Validation.ValidationSpec<float>(min, max));
            }
            // Starts at the lowest allowed power, so the initial value always passes this
            // validator.
            srcPower = min;
        }

        // in a semi-constructor.  Use this for native application set-up.
        // used for on the fly creation
        internal SegPortPower(PortNumberEnum port, float pwrVal, FrequencySweepSegment ctrl)
        {
            this.portNum = port;
            this.controller = ctrl;

            // Requires ctrl and its parent to be non-null, or this throws.
            ISystemConfiguration config = ctrl.Parent.SysCtrl.Configuration;
            if (powerValidator == null)
            {
                powerValidator = new Validation.RangeValidator<float>(
                                    new Validation.ValidationSpec<float>(config.MinSrcPower, config.MaxSrcPower));
            }
            srcPower = pwrVal;
        }

        // in a semi-constructor.  Use this for native application set-up.
        internal SegPortPower(PortNumberEnum port, float pwrVal)
        {
            this.portNum = port;

            srcPower = pwrVal;
        }

        // semicontructor
        internal SegPortPower(PortNumberEnum port, float pwrVal, float min, float max)
        {
            this.portNum = port;

            srcPower = pwrVal;

            if (powerValidator == null)
            {
                powerValidator = new Validation.RangeValidator<float>(
                                    new Validation.ValidationSpec<float>(min, max));
            }
        }

        // semicontructor
        internal SegPortPower(PortNumberEnum port)
        {
            this.portNum = port;
            if (Controller != null && Controller.Parent != null)
            {
                srcPower = SysCtrl.Configuration.DfltSrcPower;
            }
        }

        //-------------------------
        // serialization

        protected SegPortPower(SerializationInfo info, StreamingContext context)
        {

            try
            {
                // Only the power and port are restored. Controller, validator and access point
                // stay null after deserialization until they are set again.
                this.srcPower = info.GetSingle("SrcPowers");
                portNum = (PortNumberEnum)info.GetValue("PortNum", typeof(PortNumberEnum));
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("error in Serialization of SegPortPower.", ex);
            }
        }

        /// <summary>
        /// Serializes SegPortPower.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("SrcPowers", srcPower);
                info.AddValue("PortNum", this.portNum);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("error in GetObjectData of SegPortPower.cs", ex);
            }
        }

        //---------------------------------

        /// <summary>
        /// This method allows the informing of the sendfreqlist to the Client.
        /// Used in conjuction with the PowerValidator delegate.
        /// </summary>
        protected void InformParentOfChange(bool informDSP, ActionBitField.Flag flag)
        {
            if (Controller != null && Controller.Parent != null)
            {
                Controller.Parent.InformClientOfChange(Controller, informDSP, flag, false);
            }
        
        }

        /// <summary>
        /// This method allows the setting of the srcPower without calling the validator or
        /// updating the value.  Used primarily when we want to set a value onto an item that an
        /// segment was cloned from.
        /// </summary>
        internal void SetSrcPowerWithoutValidation(float pwr)
        {
            srcPower = pwr;
        }
        /// <summary>
        ///  Utilized to wrap the validation such that the VNAException is up to date.
        ///  Use before any action item is setup and created!
        /// </summary>
        public void SetSrcPowerOnInit(float pwr)
        {
            // Validate writes the accepted value into temp, and temp keeps the old power if
            // validation fails. So the stored power is always either the old value or the
            // validated value.
            float temp = srcPower;
            try
            {
                PowerValidator.Validate(pwr, ref temp);
            }
            catch (VNAArgumentException vnaEx)
            {
                throw vnaEx;
            }
            finally
            {
                // Unlike the SrcPower setter, no client notification is sent, so this is suitable
                // before any actions exist.
                srcPower = temp; // restore value.
            }
        }

        /// <summary>
        /// Sets the Validation delegate and formatter info.
        /// Used when the sweeps max/min is changed.
        /// </summary>
        internal void SetValidatorSpec(float min, float max)
        {
            try
            {
                {
                    // The limits are changed in place on the shared spec object. A power below the
                    // new minimum is raised through the setter, which also notifies the parent.
                    PowerValidator.ValidationSpec.Min = min;
                    PowerValidator.ValidationSpec.Max = max;
                }
                if (SrcPower < min)
                {
                    SrcPower = min;
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetValidatorSpec of SegPortPower.", ex);
            }
        }

        //---------------------------------
        // properties
        //---------------------------------
        public float SrcPower
        {
            get { return srcPower; }
            set
            {
                float temp = srcPower;
                try
                {
                    // On a rejected value, finally still keeps the old power and sends the
                    // notification before the exception propagates.
                    PowerValidator.Validate(value, ref temp);
                }
                catch (VNAArgumentException vnaEx)
                {
                    throw vnaEx;
                }
                finally
                {
                    srcPower = temp;
                    // A power change forces the frequency list and segment configuration to be
                    // resent and the sweep to be stopped and restarted.
                    InformParentOfChange(true, (ActionBitField.Flag.SendFreqList | ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep | ActionBitField.Flag.SendSegSweepConfig));
                }
            }
        }
        internal PortNumberEnum Port { get { return portNum; } }
        private ISystemControl SysCtrl
        {
            get
            {
                return Controller.Parent.SysCtrl;
            }
        }

        public IAttenuation Attenuation
        {
            get { return SysCtrl.SystemPortCollection[this.portNum].Attenuation; }
        }
        /// <summary>
        /// Helper method to retrieve the FPC cal data for the purpose of determining the effective power of 
        /// the segment.  Without the cal data to compensate for temperature changes, the effective power
        /// could be way off.  This cal data is refreshed every sweep in the PortPowerCollection class
        /// </summary>
        private IFPCCalData GetFPCCalData()
        {
            IFPCCalData data = null;
            // Calibration data comes from the linear sweep's port power of the same port number.
            ObneTec.IPortPower portp = this.Controller.Parent.ChannelComponents.LinearFrequencySweep.PortPowerCollection[this.portNum];
            FlatTestPortCalibration fpcAdp = (FlatTestPortCalibration)portp.FlatTestPort;
            data = fpcAdp.loadDataForEffectivePower();


            return data;
        }
        /// <summary>
        /// Returns the Effective power of each individual port, taking into account flatness adjustments as well as attenuation supressions.
        /// </summary>
        public float EffectivePower
        {
            get
            {
                // Without flatness calibration, the effective power is the set power minus the
                // reference attenuation. For example, 0 dBm with 10 dB gives -10 dBm.
                float effPower = (float)(srcPower - this.Attenuation.RefAttenuator);
                if (this.controller.Parent.ActionClass.ChannelComponents.LinearFrequencySweep.PortPowerCollection[this.portNum].IsFlatnessCal)
                {
                    IFPCCalData cal = this.GetFPCCalData();
                    if (cal != null)
                    {
                        // With calibration, the result is shifted by the calibration target minus
                        // the source power, and the attenuation is taken relative to the
                        // calibration attenuation. For example, a target of -5, src 0, source -3,
                        // ref 10 and cal atten 10 gives -2.
                        effPower = (cal.TargetPwr + srcPower - cal.SourcePwr) - (this.Attenuation.RefAttenuator - cal.SourceAtten);
                    }
                }
                return effPower;
            }
        }
        
    }   //end class SegPortPower
}   //end namespace
