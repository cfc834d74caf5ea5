/*
 * Holds two calibration range setups as plain values that can be saved and restored with .NET
 * binary serialization. The first has an apply flag, start, stop and break-point frequencies, a
 * band and a BB mode flag. The second has only an apply flag and start and stop frequencies.
 * Values come in through the properties or through AssignValues, which overwrites every field in
 * one call without checking ranges or that start lies below stop. Each type writes its fields by
 * key name in GetObjectData and reads the same names back in its protected serialization
 * constructor, so renaming a key stops earlier saved data from loading.
 */
using System;

using ObneTec;

namespace VallaLio.Impl
{
    [Serializable]
    internal class BBWaveCalSetup : ObneTec.IBBWaveCalSetup
    {

        /// <summary>
        /// The public constructor sets only this flag, so all three frequencies start at 0.0.
        /// </summary>
        bool apply;
        double startFreq;
        double stopFreq;
        double breakPoint;
        /// <summary>
        /// Field initializers run before the serialization constructor as well, which is what lets
        /// isBB keep true when saved data has no IsBB entry.
        /// </summary>
        TestSetConst.TestSetBand bandType = TestSetConst.TestSetBand.BB4;
        bool isBB = true;

        public BBWaveCalSetup()
        {
            this.apply = false;
        }

        #region ISerializable Members

        protected BBWaveCalSetup(
            System.Runtime.Serialization.SerializationInfo info,
   System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                this.apply = info.GetBoolean("Apply");
                this.startFreq = info.GetDouble("StartFreq");
                this.stopFreq = info.GetDouble("StopFreq");
                this.breakPoint = info.GetDouble("BreakPoint");
                // The enum written by AddValue is read back with GetValue and a cast; a missing
                // BandType entry throws here, and the outer catch logs the error and rethrows it.
                this.bandType = (TestSetConst.TestSetBand)info.GetValue("BandType", typeof(TestSetConst.TestSetBand));
                // IsBB is optional on read: data written without it leaves isBB at its initializer
                // value of true instead of failing the whole object.
                try
                {
                    this.isBB = info.GetBoolean("IsBB");
                }
                catch (Exception)
                {
                }
            }
            catch (Exception e)
            {
                // Any other missing or mistyped entry is logged and then rethrown, so the
                // formatter sees the failure rather than receiving a half-filled setup.
                MtELWrapper.WriteErrorToEventLog("Error in serialization of BBWaveCalSetup.", e);
                throw;
            }
        }

        public virtual void GetObjectData(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                info.AddValue("Apply", this.apply);
                info.AddValue("StartFreq", this.startFreq);
                info.AddValue("StopFreq", this.stopFreq);
                info.AddValue("BreakPoint", this.breakPoint);
                info.AddValue("BandType", this.bandType);
                // A failure while adding IsBB is swallowed, so the five entries already written
                // still stand.
                try
                {
                    info.AddValue("IsBB", this.isBB);
                }
                catch (Exception)
                {
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of BBWaveCalSetup", e);
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Sets all six fields at once with no validation; note that the break point is the fourth
        /// argument, coming before the band and the BB mode flag.
        /// </summary>
        public void AssignValues(bool isOn, double start, double stop, double breakPoint, TestSetConst.TestSetBand bandId, bool isBBMode)
        {
            this.apply = isOn;
            this.startFreq = start;
            this.stopFreq = stop;
            this.bandType = bandId;
            this.breakPoint = breakPoint;
            this.isBB = isBBMode;
        }


        #region IBBWaveCalSetup Members

        public bool ApplyInCal
        {
            get
            {
                return this.apply;
            }
            set
            {
                this.apply = value;
            }
        }

        public double StartFreq
        {
            get
            {
                return this.startFreq;
            }
            set
            {
                this.startFreq = value;
            }
        }

        public double StopFreq
        {
            get
            {
                return this.stopFreq;
            }
            set
            {
                this.stopFreq = value;
            }
        }

        public double BreakPointFreq
        {
            get
            {
                return this.breakPoint;
            }
            // With an internal setter, code outside this assembly can read the break point through
            // this property but cannot assign it.
            internal set
            {
                this.breakPoint = value;
            }
        }

        public TestSetConst.TestSetBand BandType
        {
            get
            {
                return this.bandType;
            }
            set
            {
                this.bandType = value;
            }
        }

        public bool IsBB
        {
            get
            {
                return this.isBB;
            }
            set
            {
                this.isBB = value;
            }
        }
        #endregion
    }


    [Serializable]
    internal class MsCalSetup : ObneTec.IMsCalSetup, System.Runtime.Serialization.ISerializable
    {

        bool msApply;
        double startFreq;
        double stopFreq;

        public MsCalSetup()
        {
            this.msApply = false;
        }

        #region ISerializable Members

        protected MsCalSetup(
            System.Runtime.Serialization.SerializationInfo info,
   System.Runtime.Serialization.StreamingContext context)
        {
            // All three keys are required; unlike the BB setup there is no optional entry, so any
            // missing key is logged and rethrown.
            try
            {
                this.msApply = info.GetBoolean("MsApply");
                this.startFreq = info.GetDouble("StartFreq");
                this.stopFreq = info.GetDouble("StopFreq");
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in serialization of MsCalSetup.", e);
                throw;
            }
        }

        public virtual void GetObjectData(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                info.AddValue("MsApply", this.msApply);
                info.AddValue("StartFreq", this.startFreq);
                info.AddValue("StopFreq", this.stopFreq);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of MsCalSetup", e);
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Overwrites the flag and both frequencies with no range or ordering check.
        /// </summary>
        public void AssignValues(bool isOn, double start, double stop)
        {
            this.msApply = isOn;
            this.startFreq = start;
            this.stopFreq = stop;
        }


        #region IMsCalSetup Members

        public bool MsApplyInCal
        {
            get
            {
                return this.msApply;
            }
            set
            {
                this.msApply = value;
            }
        }

        public double StartFreq
        {
            get
            {
                return this.startFreq;
            }
            set
            {
                this.startFreq = value;
            }
        }

        public double StopFreq
        {
            get
            {
                return this.stopFreq;
            }
            set
            {
                this.stopFreq = value;
            }
        }

        #endregion
    }
}
