using System;
using ObneTec.MTEnum;

namespace ObneTec
{
    /// <summary>
    /// Event data for the result of one self test item.
    /// </summary>
    public class SelfTestEventArgs : EventArgs
    {
        private HardwareModuleTypeEnum moduleType;
        private string testName;
        private CalStatus testResult;
        private double tstValue;
        private double tstValue2;
        private double tstValue3;
        private double tstValue4;
        private double maximumValueTestedAgainst;
        private double minimumValueTestedAgainst;

        /// <summary>
        /// Creates the event data; the test name is read as either model's test name.
        /// </summary>
        public SelfTestEventArgs(HardwareModuleTypeEnum moduleType, string testName, CalStatus testResult,
            double tstValue, double tstValue2, double tstValue3, double tstValue4,
            double maximumValueTestedAgainst, double minimumValueTestedAgainst)
        {
            this.moduleType = moduleType;
            this.testName = testName;
            this.testResult = testResult;
            this.tstValue = tstValue;
            this.tstValue2 = tstValue2;
            this.tstValue3 = tstValue3;
            this.tstValue4 = tstValue4;
            this.maximumValueTestedAgainst = maximumValueTestedAgainst;
            this.minimumValueTestedAgainst = minimumValueTestedAgainst;
        }

        /// <summary>
        /// The module tested.
        /// </summary>
        public HardwareModuleTypeEnum ModuleType
        {
            get { return moduleType; }
        }

        /// <summary>
        /// The test, as a Vesuvius test name; text that is neither a member name nor a number gives 0.
        /// </summary>
        public SelfTestNameEnum TestName
        {
            get
            {
                SelfTestNameEnum name;
                Enum.TryParse(testName, true, out name);
                return name;
            }
        }

        /// <summary>
        /// The test, as a Krakatoa test name; text that is neither a member name nor a number gives 0.
        /// </summary>
        public SelfTestNameEnumKrakatoa TestNameKrakatoa
        {
            get
            {
                SelfTestNameEnumKrakatoa name;
                Enum.TryParse(testName, true, out name);
                return name;
            }
        }

        /// <summary>
        /// The result.
        /// </summary>
        public CalStatus TestResult
        {
            get { return testResult; }
        }

        /// <summary>
        /// The measured value.
        /// </summary>
        public double TstValue
        {
            get { return tstValue; }
        }

        /// <summary>
        /// The second measured value.
        /// </summary>
        public double TstValue2
        {
            get { return tstValue2; }
        }

        /// <summary>
        /// The third measured value.
        /// </summary>
        public double TstValue3
        {
            get { return tstValue3; }
        }

        /// <summary>
        /// The fourth measured value.
        /// </summary>
        public double TstValue4
        {
            get { return tstValue4; }
        }

        /// <summary>
        /// The upper limit.
        /// </summary>
        public double MaximumValueTestedAgainst
        {
            get { return maximumValueTestedAgainst; }
        }

        /// <summary>
        /// The lower limit.
        /// </summary>
        public double MinimumValueTestedAgainst
        {
            get { return minimumValueTestedAgainst; }
        }
    }
}
