/*
 * Holds the parts of a firmware version as plain settable values: major, minor, maintenance and
 * build numbers, a phase character, a 100K-setup flag and an instrument type. Nothing here parses
 * or checks them; callers fill each property and read it back.
 */
namespace VallaLio.Impl
{
    // added in V2.5(Search)
    internal class VersionBreakDown : IVersionBreakDown
    {
        // form string version to integer arrays.
        //fw Ver= 1.2.5.29926P 
        //        major.minor.maint.build#
        // eg:0xB714            1.2.5.29926

        int major;
        int minor;
        int maint;
        /// <summary>
        /// Letter that follows the build number; it stays the null character until Phase is set.
        /// </summary>
        char phase;
        /// <summary>
        /// Build number, the fourth dotted part, exposed as ReleaseNum.
        /// </summary>
        int release;
        bool is100KSetup;

        ObneTec.MTEnum.InstrumentType instrumentType;

        #region constructors
        /// <summary>
        /// Leaves every part at its default: zero numbers, the null character for phase, false for
        /// the 100K flag and the enum's zero value for the instrument type.
        /// </summary>
        public VersionBreakDown()
        { }
        #endregion

        #region public members

        public int Maint
        {
            get
            {
                return maint;
            }
            set
            {
                maint = value;
            }
        }

        public int Major
        {
            get
            {
                return major;
            }
            set
            {
                major = value;
            }
        }

        public int Minor
        {
            get
            {
                return minor;
            }
            set
            {
                minor = value;
            }
        }

        public char Phase
        {
            get
            {
                return phase;
            }
            set
            {
                phase = value;
            }
        }

        public int ReleaseNum
        {
            get
            {
                return release;
            }
            set
            {
                release = value;
            }
        }

        public bool Is100KSetup
        {
            get
            {
                return is100KSetup;
            }
            set
            {
                is100KSetup = value;
            }
        }

        public ObneTec.MTEnum.InstrumentType InstrumentType
        {
            get { return instrumentType; }
            set { instrumentType = value; }
        }
        #endregion
    }
}
