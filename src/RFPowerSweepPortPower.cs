namespace VallaLio.Impl
{
    using System;
    using System.Collections.Generic;
    using ObneTec;

    /// <summary>
    /// This class represents the RF port power for every individual RF port in the system
    /// </summary>
    [Serializable]
    class RFPowerSweepPortPower : IRFPowerSweepPort, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Power settings for one port. The power and index lists exist only for ports valid for
        /// the cal and are null otherwise.
        /// </summary>
        private float powerOffset;
        private float startPower;
        private float stopPower;
        private float singlePwrVal;
        private bool isInSinglePower;
        private int refAttenuator;
        private int testAttenuator;
        private int atten3;
        private int atten4;
        private List<float> powerList;
        private List<int> powerIndex;
        private bool validForCal;
        private MTEnum.PortNumberEnum portNum;

        /// <summary>
        /// Default constructor
        /// </summary>
        public RFPowerSweepPortPower()
        { }

        /// <summary>
        /// Clone constructor
        /// </summary>
        /// <param name="clone">Object to be cloned</param>
        /// <param name="valid">Is valid for Cal</param>
        public RFPowerSweepPortPower(MTEnum.PortNumberEnum portNum, IPowerSweepPortPower clone, int numPoints, bool valid, ISystemControl sysCtrl)
        {
            this.portNum = portNum;
            // For an invalid port, validForCal stays false and both lists stay null. Attenuators
            // and scalar powers are copied either way.
            if (valid)
            {
                this.powerList = new List<float>(numPoints);
                this.powerIndex = new List<int>(numPoints);

                // With one point, the power list keeps the source's full length rather than 2, so
                // a single-power list is not cut short. The index list is sized to numPoints + 1
                // in both cases.
                if ( numPoints == 1 )
                {
                    HelperFunctions.ComputeNewListSize<float>(clone.PowerList.Count, this.powerList, 0);
                }
                else
                {
                    HelperFunctions.ComputeNewListSize<float>(numPoints + 1, this.powerList, 0);
                }
				ActionClass.ActionHelper.CopyList<float>(this.powerList, clone.PowerList);
				HelperFunctions.ComputeNewListSize<int>(numPoints + 1, this.powerIndex, 0);
				ActionClass.ActionHelper.CopyList<int>(this.powerIndex, clone.PowerIndexList);
				this.validForCal = valid;
            }
            this.startPower = clone.StartPower;
            this.stopPower = clone.StopPower;
            this.singlePwrVal = clone.SinglePowerValue;
            this.isInSinglePower = clone.IsSinglePowerOn;
            this.powerOffset = clone.PowerOffset;
            // Attenuator values come from the live system port, not from the source, so the source
            // must be a port that exists in SystemPortCollection.
            this.refAttenuator = sysCtrl.SystemPortCollection[portNum].Attenuation.RefAttenuator;
            this.testAttenuator = sysCtrl.SystemPortCollection[portNum].Attenuation.TestAttenuator;
            this.atten3 = sysCtrl.SystemPortCollection[portNum].Attenuation.Attenuator3;
            this.atten4 = sysCtrl.SystemPortCollection[portNum].Attenuation.Attenuator4;
        }

        /// <summary>
        /// Copies from a saved port. Attenuators come from the saved values, not the hardware.
        /// validForCal is copied from the source along with the lists.
        /// </summary>
        public RFPowerSweepPortPower(IRFPowerSweepPort clone, int numPoints, ISystemControl sysCtrl)
        {
            this.portNum = clone.PortNum;
            if (clone.ValidForCal)
            {
                this.powerList = new List<float>(numPoints);
                this.powerIndex = new List<int>(numPoints);
                // The power list is always sized to numPoints + 1 here, with no single-point case.
                HelperFunctions.ComputeNewListSize<float>(numPoints + 1, this.powerList, 0);
                ActionClass.ActionHelper.CopyList<float>(this.powerList, clone.PowerList);
                HelperFunctions.ComputeNewListSize<int>(numPoints + 1, this.powerIndex, 0);
                ActionClass.ActionHelper.CopyList<int>(this.powerIndex, clone.PowerIndexList);
                this.validForCal = clone.ValidForCal;
            }
            this.startPower = clone.StartPower;
            this.stopPower = clone.StopPower;
            this.singlePwrVal = clone.SinglePowerValue;
            this.isInSinglePower = clone.IsSinglePowerOn;
            this.powerOffset = clone.PowerOffset;
            this.refAttenuator = clone.RefAttenuator;
            this.testAttenuator = clone.TestAttenuator;
            this.atten3 = clone.Attenuator3;
            this.atten4 = clone.Attenuator4;
        }

        #region Serialization

        /// <summary>
        /// Constructor for deserialization 
        /// </summary>
        private RFPowerSweepPortPower(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                // Null lists for ports not valid for the cal are written as null and read back as
                // null.
                this.powerList = (List<float>)info.GetValue("PowerList", typeof(List<float>));
                this.powerIndex = (List<int>)info.GetValue("PowerIndex", typeof(List<int>));

                this.startPower = info.GetSingle("StartPower");
                this.stopPower = info.GetSingle("StopPower");
                this.isInSinglePower = info.GetBoolean("IsSinglePower");
                this.singlePwrVal = info.GetSingle("SinglePowerVal");

                this.powerOffset = info.GetSingle("PowerOffset");
                this.refAttenuator = info.GetInt32("RefAttenuator");
                this.testAttenuator = info.GetInt32("TestAttenuator");
                this.atten3 = info.GetInt32("Atten3");
                this.atten4 = info.GetInt32("Atten4");
                this.validForCal = info.GetBoolean("ValidForCal");
                // Every key is required. Any missing key aborts loading the whole collection.
                this.portNum = (MTEnum.PortNumberEnum)info.GetValue("PortNum", typeof(MTEnum.PortNumberEnum));
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in serialization of RFPowerSweepPortPowerCollection.", ex);
                throw ex;
            }
        }
        /// <summary>
        /// For serialization
        /// </summary>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                info.AddValue("PowerList", this.powerList);
                info.AddValue("PowerIndex", this.powerIndex);
                info.AddValue("StartPower", this.startPower);
                info.AddValue("StopPower", this.stopPower);
                info.AddValue("IsSinglePower", this.isInSinglePower);
                info.AddValue("SinglePowerVal", this.singlePwrVal);
                info.AddValue("PowerOffset", this.powerOffset);
                info.AddValue("RefAttenuator", this.refAttenuator);
                info.AddValue("TestAttenuator", this.testAttenuator);
                info.AddValue("Atten3", this.atten3);
                info.AddValue("Atten4", this.atten4);
                info.AddValue("ValidForCal", this.validForCal);
                info.AddValue("PortNum", this.portNum);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of RFPowerSweepPort.", ex);
                throw ex;
            }
        }
        #endregion Serialization
        /// <summary>
        /// Gets the start power offset to be used in calibration
        /// </summary>
        public float PowerOffset
        {
            get { return powerOffset; }
            internal set { powerOffset = value; }
        }
        /// <summary>
        /// Gets the start power in the power sweep on the port
        /// </summary>
        public float StartPower
        {
            get { return startPower; }
            internal set { startPower = value; }
        }
        /// <summary>
        /// Gets the stop power in the power sweep on the port
        /// </summary>
        public float StopPower
        {
            get { return stopPower; }
            internal set { stopPower = value; }
        }
        /// <summary>
        /// Gets the single power value in the power sweep on the port
        /// </summary>
        public float SinglePowerValue
        {
            get { return singlePwrVal; }
            internal set { singlePwrVal = value; }
        }
        /// <summary>
        /// Gets a value indicating whether single power is ON for this port
        /// </summary>
        public bool IsSinglePowerOn
        {
            get { return isInSinglePower; }
            internal set { isInSinglePower = value; }
        }
        /// <summary>
        /// Gets value indicating reference attenuator setting
        /// </summary>
        public int RefAttenuator
        {
            get { return refAttenuator; }
            internal set { refAttenuator = value; }
        }
        /// <summary>
        /// Gets value indicating test attenuator setting
        /// </summary>
        public int TestAttenuator
        {
            get { return testAttenuator; }
            internal set { testAttenuator = value; }
        }
        /// <summary>
        /// Gets value indicating set value of attenuator 3
        /// </summary>
        public int Attenuator3
        {
            get { return atten3; }
            internal set { atten3 = value; }
        }
        /// <summary>
        /// Gets value indicating set value of attenuator 4
        /// </summary>
        public int Attenuator4
        {
            get { return atten4; }
            internal set { atten4 = value; }
        }
        /// <summary>
        /// Gets the power values for this port
        /// </summary>
        public List<float> PowerList
        {
            get { return powerList; }
            internal set { powerList = value; }
        }

        public List<int> PowerIndexList
        {
            get { return powerIndex; }
            internal set { powerIndex = value; }
        }
        /// <summary>
        /// Gets or sets bool to indicate whether the port is used in cal
        /// </summary>
        public bool ValidForCal
        {
            get { return this.validForCal; }
            internal set { this.validForCal = value; }
        }

        /// <summary>
        /// The port number is read-only and fixed at construction or deserialization.
        /// </summary>
        public MTEnum.PortNumberEnum PortNum
        {
            get
            {
                return this.portNum;
            }
        }
    }
}
