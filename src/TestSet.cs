/*
 * Holds one test-set band's settings: its band id, start and stop frequency, and RF and LO divide
 * and multiply factors. InitializeTestSetParams fills them from a fixed per-band table, and
 * SetToDefault reapplies that table. Instances are copied either through ISerializable, with a
 * constructor reading back the keys GetObjectData writes, or through InitializeFromClone from
 * another ITestSet; neither path carries the band id.
 */
using System;
using ObneTec;
using System.Runtime.Serialization;

namespace VallaLio.Impl
{
    [Serializable]
    internal class TestSet : ITestSet, ISerializable
    {
        TestSetConst.TestSetBand bandId;
        double bandStartFreq;
        double bandStopFreq;
        /// <summary>
        /// Factors start at 1 and keep that value on a new instance whose band the table below does
        /// not list.
        /// </summary>
        int rfDiv = 1;
        int rfMult = 1;
        int loDiv = 1;
        int loMult = 1;
        internal TestSet()
        {

        }
        public void InitializeTestSetParams(TestSetConst.TestSetBand band)
        {
            BandId = band;
            // Multipliers are reset to 1 for every band; only the divisors and the frequency range
            // vary per case.
            RFMult = 1;
            LOMult = 1;
            // Each case sets the range in the units of its literals, e.g. BandIV gives 0.14e12 to
            // 0.22e12 with RF and LO divisors both 12; an enum value with no case leaves the range
            // and divisors as they were.
            switch (band)
            {
                case TestSetConst.TestSetBand.BandII:
                    BandStartFreq = 0.5e12;
                    BandStopFreq = 0.75e12;
                    RFDiv = 30;
                    LODiv = 28;
                    break;
                // Some viaD bands overlap their neighbours, e.g. BandVIIIviaD spans 0.056e12 to
                // 0.094e12 around BandVIII's 0.060e12 to 0.090e12, so one frequency can fall in
                // more than one band.
                case TestSetConst.TestSetBand.BandIIviaD:
                    BandStartFreq = 0.325e12;
                    BandStopFreq = 0.5e12;
                    RFDiv = 30;
                    LODiv = 28;
                    break;
                case TestSetConst.TestSetBand.BandIIiaD:
                    BandStartFreq = 0.22e12;
                    BandStopFreq = 0.325e12;
                    RFDiv = 18;
                    LODiv = 18;
                    break;
                case TestSetConst.TestSetBand.BandIV:
                    BandStartFreq = 0.14e12;
                    BandStopFreq = 0.22e12;
                    RFDiv = 12;
                    LODiv = 12;
                    break;
                case TestSetConst.TestSetBand.BandVviaD:
                    BandStartFreq = 0.11e12;
                    BandStopFreq = 0.17e12;
                    RFDiv = 12;
                    LODiv = 10;
                    break;
                case TestSetConst.TestSetBand.BandV:
                    BandStartFreq = 0.09e12;
                    BandStopFreq = 0.14e12;
                    RFDiv = 12;
                    LODiv = 8;
                    break; 
                case TestSetConst.TestSetBand.BandVI:
                    BandStartFreq = 0.075e12;
                    BandStopFreq = 0.11e12;
                    RFDiv = 6;
                    LODiv = 8;
                    break;
                case TestSetConst.TestSetBand.BandVIviaD:
                    BandStartFreq = 0.067e12;
                    BandStopFreq = 0.11e12;
                    RFDiv = 6;
                    LODiv = 8;
                    break;
                case TestSetConst.TestSetBand.BandVIII:
                    BandStartFreq = 0.060e12;
                    BandStopFreq = 0.090e12;
                    RFDiv = 6;
                    LODiv = 5;
                    break;
                case TestSetConst.TestSetBand.BandVIIIviaD:
                    BandStartFreq = 0.056e12;
                    BandStopFreq = 0.094e12;
                    RFDiv = 6;
                    LODiv = 5;
                    break;
                case TestSetConst.TestSetBand.BandIX:
                    BandStartFreq = 0.050e12;
                    BandStopFreq = 0.075e12;
                    RFDiv = 4;
                    LODiv = 5;
                    break;
            }
        }
        public TestSetConst.TestSetBand BandId
        {
            get
            {
                return bandId;
            }
            set
            {
                bandId = value;
            }
        }
        public double BandStartFreq
        {
            get
            {
                return bandStartFreq;
            }
            set
            {
                bandStartFreq = value;
            }
        }

        public double BandStopFreq
        {
            get
            {
                return bandStopFreq;
            }
            set
            {
                bandStopFreq = value;
            }
        }
        public int RFDiv
        {
            get
            {
                return rfDiv;
            }
            set
            {
                rfDiv = value;
            }
        }
        public int LODiv
        {
            get
            {
                return loDiv;
            }
            set
            {
                loDiv = value;
            }
        }
        public int RFMult
        {
            get
            {
                return rfMult;
            }
            set
            {
                rfMult = value;
            }
        }

        public int LOMult
        {
            get
            {
                return loMult;
            }
            set
            {
                loMult = value;
            }
        }
            

        #region Serialization
        //Deserialize
        public TestSet(SerializationInfo info, StreamingContext context)
        {
            // Keys must match those written by GetObjectData; bandId is not read, so it keeps its
            // default enum value.
            bandStartFreq = info.GetDouble("BandStartF");
            bandStopFreq = info.GetDouble("BandStopF");
            // Factors are read back as 16-bit values through the SerializationInfo converter and
            // widened into the int fields.
            rfMult = info.GetInt16("RFMult");
            rfDiv = info.GetInt16("RFDiv");
            loMult = info.GetUInt16("LOMult");
            loDiv = info.GetUInt16("LODiv");

        }

        //Serialize
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("BandStartF", bandStartFreq);
            info.AddValue("BandStopF", bandStopFreq);
            info.AddValue("RFMult", rfMult);
            info.AddValue("RFDiv", rfDiv);
            info.AddValue("LOMult", loMult);
            info.AddValue("LODiv", LODiv);
        }
        #endregion 
	
        #region ITestSet Members

        public void InitializeFromClone(ObneTec.ITestSet clone)
        {
            // Copies values field by field into this instance, so existing references to it see
            // the new values; the band id is left unchanged.
            this.bandStartFreq = clone.BandStartFreq;
            this.bandStopFreq = clone.BandStopFreq;
            this.rfMult = clone.RFMult;
            this.rfDiv = clone.RFDiv;
            this.loMult = clone.LOMult;
            this.loDiv = clone.LODiv;
        }

        #endregion
        /// <summary>
        /// Reapplies the band table, which also resets both multipliers to 1 and sets BandId to the
        /// given band.
        /// </summary>
        internal void SetToDefault(TestSetConst.TestSetBand bandId)
        {
            InitializeTestSetParams(bandId);
        }
    }
}
