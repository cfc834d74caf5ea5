using System;
using ObneTec;

namespace VallaLio.Impl
{
    class Diagnostics : IDiagnostics
    {
        private ITroubleShooting troubleshooting;
        private IHardwareCal hardwareCal;
        private ISelfTest selfTest;

        /// <summary>
        /// returns the instance of troubleshooting object under diagnostics tree.
        /// </summary>
        public ITroubleShooting TroubleShooting
        {
            get
            {
                return troubleshooting;
            }
            internal set { troubleshooting = value; }
        }

        /// <summary>
        /// returns the instance of hardware cal object under diagnostics tree.
        /// </summary>
        public IHardwareCal HardwareCal
        {
            get
            {
                return hardwareCal;
            }
            internal set { hardwareCal = value; }
        }

        /// <summary>
        /// returns the instance of self tests object under diagnostics tree.
        /// </summary>
        public ISelfTest SelfTest
        {
            get
            {
                return selfTest;
            }
            internal set { selfTest = value; }
        }

        /// <summary>
        /// validates diagnostics password
        /// </summary>
        public bool ValidatePassword(string psswd)
        {
            // Starts false, so both a mismatch and any exception report an invalid password.
            bool val = false;
            try
            {
                // Only a CompareTo result of exactly 0 counts as a match. A null psswd throws
                // inside the try; that exception is logged and the result stays false.
                if (psswd.CompareTo(IntMTConstants.DiagnosticPsswd) == 0)
                {
                    val = true;
                }
            }
            catch (Exception exc)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in ValidatePassword.", exc);
            }
            return val;
        }
    }
}
