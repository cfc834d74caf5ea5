namespace VallaLio.Impl
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using ObneTec;

    /// <summary>
    /// RFPowerSweepPortPowerCollection class contains the power sweep specific to the test ports
    /// </summary>
    [Serializable]
    class RFPowerSweepPortPowerCollection : IRFPowerSweepPortPowerCollection, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Power-sweep settings per port, saved with source power calibration and used to rebuild
        /// port powers from a setup file.
        /// </summary>
        private List<IRFPowerSweepPort> portPowers;
        private int numPoints;
        private int tempNumPoints;
        private double freqUsed;
        private List<int> calIndex = new List<int>();
        private bool coupled;
        private bool mustBeCoupled;
        private int numPortUsedDuringCal;
        /// <summary>
        /// Defaults to 2 so that a collection loaded without this key never gives a divisor below
        /// 2.
        /// </summary>
        private int nonSinglePwrPoints = 2; //fix to avoid division by 0 if this class is deserialzed from old setup file  
        private MTEnum.NIVNAModel m_NIVNAModel = MTEnum.NIVNAModel.Vespucci;

        /// <summary>
        /// The default constructor
        /// </summary>
        public RFPowerSweepPortPowerCollection(MTEnum.NIVNAModel niVNAModel)
        {
            this.m_NIVNAModel = niVNAModel;
            // The default frequency depends on the model. Other constructors overwrite it with the
            // sweep or clone value.
            if (this.m_NIVNAModel == MTEnum.NIVNAModel.Res26)
            {
                this.freqUsed = 50000;
            }
            else if (this.m_NIVNAModel == MTEnum.NIVNAModel.Res67)
            {
                this.freqUsed = 10000000;
            }
            else
            {
                this.freqUsed = 70000;
            }
        }

        /// <summary>
        /// Clone constructor
        /// </summary>
        /// <param name="clone">Object to be cloned</param>
        public RFPowerSweepPortPowerCollection(IRFPowerSweepPortPowerCollection clone, ISystemControl sysCtrl)
        {
            this.NumPoints = clone.NumPoints;
            this.TempNumPoints = clone.TempNumPoints;
            this.NonSinglePwrNumPoints = clone.NonSinglePwrNumPoints;
            // A new list is assigned before it is resized, so the clone's list is not shared.
            this.CalIndexList = new List<int>();
            // calIndex holds one more slot than the point count, for example 11 entries for 10
            // points, before the clone's values are copied in.
            HelperFunctions.ComputeNewListSize<int>(this.numPoints + 1, this.calIndex, 0);
            ActionClass.ActionHelper.CopyList<int>(this.calIndex, clone.CalIndexList);
            this.Coupled = clone.Coupled;
            this.MustBeCoupled = clone.MustBeCoupled;
            this.NumPortUsedDuringCal = clone.NumPortUsedDuringCal;
            this.FrequencyUsed = clone.FrequencyUsed;

            this.portPowers = new List<IRFPowerSweepPort>();
            // portPowers is enumerated through clone, so the clone must have port powers or this
            // throws.
            foreach (IRFPowerSweepPort portPow in clone)
            {
                this.portPowers.Add(new RFPowerSweepPortPower(portPow, clone.NumPoints, sysCtrl));
            }
        }

        /// <summary>
        /// Constructor from a power sweep
        /// </summary>
        public RFPowerSweepPortPowerCollection(ObneTec.Sweep.ILinearPowerSweep powerSweep)
        {
            // portPowers is never set here and stays null until AssignValues or the PortPowers
            // setter runs.
            this.NumPoints = powerSweep.NumPoints;
            this.TempNumPoints = this.NumPoints;
            this.Coupled = powerSweep.PowerSweepPortPowerCollection.IntSrcPowerIsCoupled;

            this.FrequencyUsed = powerSweep.FrequencyUsed;
        }

        /// <summary>
        /// see if port is valid (used) in cal exclusively
        /// </summary>
        private bool DetermineIfValidPort(MTEnum.PortNumberEnum port, PostProcessing.Calibration.IICommonRFCalParamAccess commonRF)
        {
            bool isValid = false;
            // The cal type fixes how many ports are valid. For 2 or 3, PortX, PortY and PortZ are
            // matched in order. Any other count checks only PortX.
            switch (HelperFunctions.FindNumPortValidInCal(commonRF.CalType))
            {
                case 2:
                    if (port == commonRF.PortX)
                        isValid = true;
                    else if (port == commonRF.PortY)
                        isValid = true;
                    break;
                case 3:
                    if (port == commonRF.PortX)
                        isValid = true;
                    else if (port == commonRF.PortY)
                        isValid = true;
                    else if (port == commonRF.PortZ)
                        isValid = true;
                    break;
                default:
                    if (port == commonRF.PortX)
                        isValid = true;
                    break;
            }
            return isValid;
        }

        /// <summary>
        /// Assign values 
        /// </summary>
        internal void AssignValues(ObneTec.Sweep.ILinearPowerSweep powerSweep, List<int> freqIndex, PostProcessing.Calibration.IICommonRFCalParamAccess commonRFAccess, int nonSinglePwrNumPoints)
        {
            this.NumPoints = powerSweep.NumPoints;
            this.TempNumPoints = this.NumPoints;
            this.CalIndexList = new List<int>();
            this.NonSinglePwrNumPoints = nonSinglePwrNumPoints;//save non single power points to restore when change single power mode
            HelperFunctions.ComputeNewListSize<int>(this.numPoints + 1, this.calIndex, 0);
            ActionClass.ActionHelper.CopyList<int>(this.calIndex, freqIndex);
            this.Coupled = powerSweep.PowerSweepPortPowerCollection.IntSrcPowerIsCoupled;
            int numPortsUsedInCal = HelperFunctions.FindNumPortValidInCal(commonRFAccess.CalType);
            this.NumPortUsedDuringCal = numPortsUsedInCal;
            // mustBeCoupled changes only for multi-port cals, where it takes the current Coupled
            // state. For single-port cals it keeps its earlier value.
            if (numPortsUsedInCal > 1)
            {
                if (this.Coupled)
                {
                    this.mustBeCoupled = this.Coupled;
                }
                else
                {
                    this.mustBeCoupled = false;
                }
            }
            this.FrequencyUsed = powerSweep.FrequencyUsed;

            this.portPowers = new List<IRFPowerSweepPort>();
            IRFPowerSweepPort portPower;
            foreach (IPowerSweepPortPower portPow in powerSweep.PowerSweepPortPowerCollection)
            {
                // Ports outside the cal still get an entry, but with no power lists, so indexing
                // by port number stays aligned.
                portPower = new RFPowerSweepPortPower(portPow.PortNum, portPow, powerSweep.NumPoints, this.DetermineIfValidPort(portPow.PortNum, commonRFAccess), commonRFAccess.SysCtrl);
                this.portPowers.Add(portPower);
            }
        }

        #region Serialization
        /// <summary>
        /// Constructor for deserialization 
        /// </summary>
        private RFPowerSweepPortPowerCollection(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                this.portPowers = (List<IRFPowerSweepPort>)info.GetValue("PowerSweepPortPowers", typeof(List<IRFPowerSweepPort>));
                this.numPoints = info.GetInt32("NumPoints");
                this.tempNumPoints = info.GetInt32("TempNumPoints");
                this.freqUsed = info.GetDouble("FreqUsed");
                this.coupled = info.GetBoolean("Coupled");
                this.numPortUsedDuringCal = info.GetInt32("NumPortsUsed");
                this.mustBeCoupled = info.GetBoolean("MustBeCoupled");
                this.calIndex = (List<int>)info.GetValue("CalIndex", typeof(List<int>));
                // An older setup file may not have this key. The missing value is ignored and the
                // default of 2 is kept.
                try
                {
                    nonSinglePwrPoints = info.GetInt32("NonSinglePwrPoints");

                }
                catch (Exception)
                {
                }

            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in serialization of RFPowerSweepPortPowerCollection.", ex);
                // "throw ex" resets the stack trace. Only the error log entry keeps the original
                // location.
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
                info.AddValue("PowerSweepPortPowers", this.portPowers);
                info.AddValue("NumPoints", this.numPoints);
                info.AddValue("TempNumPoints", this.tempNumPoints);
                info.AddValue("FreqUsed", this.freqUsed);
                info.AddValue("Coupled", this.coupled);
                info.AddValue("MustBeCoupled", this.mustBeCoupled);
                info.AddValue("CalIndex", this.calIndex);
                info.AddValue("NumPortsUsed", this.numPortUsedDuringCal);
                try
                {
                    info.AddValue("NonSinglePwrPoints", this.nonSinglePwrPoints);

                }
                catch (Exception)
                {
                }

            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of RFPowerSweepPortPowerCollection.", ex);
                throw ex;
            }
        }
        #endregion Serialization
        /// <summary>
        /// Gets the number of points
        /// </summary>
        public int NumPoints
        {
            get
            {
                return this.numPoints;
            }
            internal set
            {
                this.numPoints = value;
            }
        }
        /// <summary>
        /// Gets number of non single power points if we are coupled
        /// If we aren't then this points gets compared to the single power point
        /// to determine machine state (couples vs uncoupled when config isn't actually uncoupled).
        /// </summary>
        public int TempNumPoints
        {
            get
            {
                return this.tempNumPoints;
            }
            internal set
            {
                this.tempNumPoints = value;
            }

        }

        /// <summary>
        /// Gets or sets the RF Source power sweep port power settings
        /// </summary>
        public List<IRFPowerSweepPort> PortPowers
        {
            get
            {
                return portPowers;
            }
            set
            {
                this.portPowers = value;
            }

        }
        /// <summary>
        /// Gets the port power specific to a port
        /// </summary>
        public IRFPowerSweepPort this[MTEnum.PortNumberEnum key]
        {
            get
            {
                // Indexes by the numeric port enum value. This assumes the ports were added in
                // enum order starting at zero.
                return portPowers[(int)key];
            }
            internal set
            {
                portPowers[(int)key] = value;
            }
        }
        /// <summary>
        /// Gets the max number of ports
        /// </summary>
        public int MaxPorts
        {
            get
            {
                return this.PortPowers.Count;
            }
        }

        /// <summary>
        /// Implements the GetEnumerator method to enamerate 
        /// through the PortPowerInternals list in this class
        /// </summary>
        #region IEnumerable Members
        public IEnumerator<IRFPowerSweepPort> GetEnumerator()
        {
            return this.PortPowers.GetEnumerator();
        }
        #endregion


        /// <summary>
        /// Gets Freq used during Source Power Cal
        /// Used to compute Inverse
        /// </summary>
        public double FrequencyUsed
        {
            get { return this.freqUsed; }
            internal set { this.freqUsed = value; }
        }
        /// <summary>
        /// Gets the list of index computed based on the frequencyUsed in Cal
        /// </summary>
        public List<int> CalIndexList
        {
            get
            {
                return this.calIndex;
            }
            internal set
            {
                this.calIndex = value;
            }
        }
        /// <summary>
        /// Gets Coupled state
        /// </summary>
        public bool Coupled
        {
            get
            {
                return this.coupled;
            }
            internal set
            {
                this.coupled = value;
            }
        }

        /// <summary>
        /// true if all valid ports are in single power
        /// </summary>
        public bool AllValidPortInSinglePower
        {
            get
            {
                // False when no port list exists. Ports not valid for the cal are ignored, so with
                // no valid ports the result is true.
                bool bValue = false;
                if (this.PortPowers != null)
                {
                    bValue = true;
                    foreach (IRFPowerSweepPort portPow in this.PortPowers)
                    {
                        if ((portPow.ValidForCal) && (!portPow.IsSinglePowerOn))
                        {
                            bValue = false;
                            break;
                        }
                    }
                }
                return bValue;
            }
        }
        /// <summary>
        /// Gets value indicating whether both internal source power must be coupled
        /// </summary>
        public bool MustBeCoupled
        {
            get { return this.mustBeCoupled; }
            internal set { this.mustBeCoupled = value; }
        }

        /// <summary>
        /// Gets number of ports used during cal
        /// </summary>
        public int NumPortUsedDuringCal
        {
            get { return this.numPortUsedDuringCal; }
            internal set { this.numPortUsedDuringCal = value; }
        }

        /// <summary>
        /// Gets number of non-single power points in thie collection
        /// </summary>
        public int NonSinglePwrNumPoints
        {
            get
            {
                // The getter clamps too, in case the field was set below 2 some other way.
                if (this.nonSinglePwrPoints < 2)
                {
                    this.nonSinglePwrPoints = 2; //prevent div by 0
                }
                return this.nonSinglePwrPoints;
            }
            internal set
            {
                this.nonSinglePwrPoints = value;
                // Values below 2, including zero or negative ones, are stored as 2. For example, 1
                // becomes 2.
                if (value < 2)
                {
                    this.nonSinglePwrPoints = 2; //prevent div by 0
                }
            }
        }
    }
}
