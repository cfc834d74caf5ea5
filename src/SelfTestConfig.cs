/*
 * Holds one model's self-test results. The constructor creates only the dictionary for Vesuvius or
 * Krakatoa, so the other property returns null, and any other model leaves both null. OverallPass
 * starts at Fail until SelfTest.InformFinalTestResult stores the final status.
 */
using ObneTec;
using System.Collections.Generic;
using ObneTec.MTEnum;

namespace VallaLio.Impl
{
    class SelfTestConfig : ISelfTestConfig
    {
        IDictionary<SelfTestNameEnum, SelfTestEventArgs> vesuviusSelfTestResults;
        IDictionary<SelfTestNameEnumKrakatoa, SelfTestEventArgs> krakatoaSelfTestResults;
        CalStatus overallResult = CalStatus.Fail;
        NIVNAModel m_NIVNAModel = NIVNAModel.NoModelSet;

        public SelfTestConfig(NIVNAModel enumNIVNAModel)
        {
            this.m_NIVNAModel = enumNIVNAModel;
            if (this.m_NIVNAModel == NIVNAModel.Vesuvius)
            {
                vesuviusSelfTestResults =
                    new Dictionary<SelfTestNameEnum, SelfTestEventArgs>();
            }
            else if (this.m_NIVNAModel == NIVNAModel.Krakatoa)
            {
                krakatoaSelfTestResults =
                     new Dictionary<SelfTestNameEnumKrakatoa, SelfTestEventArgs>();
            }
        }

        /// <summary>
        /// Keyed by test name, so each test holds at most one entry.
        /// </summary>
        public IDictionary<SelfTestNameEnum, SelfTestEventArgs> SelfTests
        {
            get { return vesuviusSelfTestResults; }
        }

        public IDictionary<SelfTestNameEnumKrakatoa, SelfTestEventArgs> SelfTestsK
        {
            get { return krakatoaSelfTestResults; }
        }

        public CalStatus OverallPass
        {
            get { return overallResult; }
            internal set { overallResult = value; }
        }
    }
}
