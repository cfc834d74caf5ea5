/*
 * Holds the settings of a linear frequency sweep: a frequency sweep, a CW mode and a per-port
 * power collection. It persists them through custom ISerializable under the keys Frequency,
 * PortPowerCollection and CwMode. The SerializationInfo constructor and GetObjectData must agree
 * on those keys. Start, Stop and FrequencyList read through the frequency object, and
 * UpdatePowerSlopeList reaches into the concrete port power collection to rebuild its slope list.
 */
using System;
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

namespace VallaLio.Impl.Sweep
{
    [Serializable]
    class LinearFrequencySweep : ILinearFrequencySweep, ISerializable
    {
        #region Serialization
        public LinearFrequencySweep()
        {
        }

        /// <summary>
        /// Called by the formatter. A failed read or cast is written to the event log and rethrown,
        /// so deserialization fails instead of returning a partly filled object.
        /// </summary>
        private LinearFrequencySweep(SerializationInfo info, StreamingContext context)
        {
            try
            {
                this.frequency = (FrequencySweep)info.GetValue("Frequency", typeof(FrequencySweep));
                this.portPowerCollection = (IPortPowerCollection)info.GetValue("PortPowerCollection",
                                                                               typeof(IPortPowerCollection));

                this.cwMode = (FrequencySweep)info.GetValue("CwMode", typeof(FrequencySweep));
            }
            catch (Exception errEx)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Deserialization of LinearFrequencySweep.", errEx);
                throw errEx;
            }
        }

        /// <summary>
        /// Implemented explicitly, so callers reach it only through ISerializable. It writes three
        /// values; sweepType is not among them.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("Frequency", this.frequency);
                info.AddValue("PortPowerCollection", this.portPowerCollection);
                info.AddValue("CwMode", this.cwMode);
            }
            catch (Exception errEx)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of LinearFrequencySweep.", errEx);
                throw errEx;
            }
        }
        #endregion

        #region Properties
        public IFrequencySweep Frequency
        {
            get { return this.frequency; }
            internal set { this.frequency = value; }
        }

        public ICwMode CwMode
        {
            get { return this.cwMode; }
            internal set { this.cwMode = value; }
        }

        public IPortPowerCollection PortPowerCollection
        {
            get { return this.portPowerCollection; }
            internal set { this.portPowerCollection = value; }
        }

        internal void UpdatePowerSlopeList()
        {
            // Throws InvalidCastException unless the stored collection is the concrete
            // PortPowerCollection type.
            PortPowerCollection abc = (PortPowerCollection)this.PortPowerCollection;
            abc.GeneratePowerSlopeList();
        }

        public ObneTec.MTEnum.SweepTypeEnum SweepType
        {
            get { return this.sweepType; }
        }

        /// <summary>
        /// Start, Stop and FrequencyList all dereference Frequency, so each throws
        /// NullReferenceException until Frequency has been assigned.
        /// </summary>
        public double[] FrequencyList
        {
            get { return this.Frequency.FrequencyList; }
        }

        public double Start
        {
            get { return this.Frequency.StartFreq; }
        }

        public double Stop
        {
            get { return this.Frequency.StopFreq; }
        }
        #endregion

        #region Private Member Field
        private IFrequencySweep frequency;
        private ICwMode cwMode;
        private ObneTec.MTEnum.SweepTypeEnum sweepType;
        private IPortPowerCollection portPowerCollection;
        #endregion
    }
}
