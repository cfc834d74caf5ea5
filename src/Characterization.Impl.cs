/*
 * Keeps a working characterization file at a fixed path and moves its contents between that XML
 * text file, binary input files and the fields and complex vectors of this object. Installing goes
 * through LoadCharacterizationFile, which works in this order: a binary source is converted to XML
 * by ConvertBinaryToXML and any other file is copied; the working file is backed up and replaced;
 * readacd then parses it, and the backup is restored when parsing fails. Field reads from the
 * working file go through getstrelement, which reopens the file and scans it for one named
 * element, so fields can be requested in any order but each costs a full open. Writing a new file
 * takes writeacdheader first, then one writestandarddata per standard, then closeacdfile, since
 * only the first truncates and only the last closes the root element. Most methods catch their own
 * errors, keep the exception in a shared field and then either return false or throw a new
 * exception.
 */
using System;
using System.IO;
using NMath = CenterSpace.NMath.Core;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;
using ObneTec;
using ObneTec.Utilities;


namespace VallaLio.Impl
{
    /// <summary>
    /// The base class receives the system control object at construction, and SysCtrl, used below
    /// to post display messages and to look up the system path, comes from it.
    /// </summary>
    class Characterization : MTObjectsWithSystemControl , ObneTec.Utilities.ICharacterization
    {

        /// <summary>
        /// Written as the Version element by writeacdheader in place of the version property, so a
        /// file written there carries this value whatever version was last read.
        /// </summary>
        private static readonly string versionTH = "4.00";

        /// <summary>
        /// Full path of the working characterization file. getstrelement reads it, and
        /// writeacdheader, writestandarddata and closeacdfile write it, so changing it through
        /// CurrentACD redirects all of them at once.
        /// </summary>
        string currentacd;
        /// <summary>
        /// Directory, ending in a separator, into which LoadCharacterizationFile places its copy or
        /// conversion of each installed file under the source file's own name.
        /// </summary>
        string loadeddir;
        string _version;
        string _serialnum;
        string _moduletype;
        bool _hasassurance;
        double _startf;
        double _stopf;
        double _deltaf;
        int _numpoints;
        /// <summary>
        /// Replaced by a new list, not cleared, each time readFreqList or readacd reads NumberPts,
        /// so references taken earlier keep the old values.
        /// </summary>
        List<double> _frequencies ;
        /// <summary>
        /// One complex vector per standard. readacd allocates all of them at numpoints entries
        /// before filling any, and convertfloatcomplex writes into these same instances, so each
        /// must already hold numpoints entries when its element is parsed.
        /// </summary>
        NMath.DoubleComplexVector _Load1L;
        NMath.DoubleComplexVector _Load1R;
        NMath.DoubleComplexVector _OpenL;
        NMath.DoubleComplexVector _OpenR;
        NMath.DoubleComplexVector _ShortL;
        NMath.DoubleComplexVector _ShortR;
        NMath.DoubleComplexVector _Thru111;
        NMath.DoubleComplexVector _Thru112;
        NMath.DoubleComplexVector _Thru121;
        NMath.DoubleComplexVector _Thru122;
        NMath.DoubleComplexVector _Load2L;
        NMath.DoubleComplexVector _Load2R;
        NMath.DoubleComplexVector _Load3L;
        NMath.DoubleComplexVector _Load3R;
        NMath.DoubleComplexVector _Thru211;
        NMath.DoubleComplexVector _Thru212;
        NMath.DoubleComplexVector _Thru221;
        NMath.DoubleComplexVector _Thru222;
        NMath.DoubleComplexVector _Thru311;
        NMath.DoubleComplexVector _Thru312;
        NMath.DoubleComplexVector _Thru321;
        NMath.DoubleComplexVector _Thru322;
        NMath.DoubleComplexVector _Thru411;
        NMath.DoubleComplexVector _Thru412;
        NMath.DoubleComplexVector _Thru421;
        NMath.DoubleComplexVector _Thru422;
        NMath.DoubleComplexVector _Assurance11;
        NMath.DoubleComplexVector _Assurance12;
        NMath.DoubleComplexVector _Assurance21;
        NMath.DoubleComplexVector _Assurance22;

        /// <summary>
        /// Holds the exception most recently caught by most methods here, including the original
        /// one when a method throws a new generic exception in its place.
        /// </summary>
        Exception exx;

        public string version
        {
            get
            {
                return _version;
            }
            set
            {
                _version = value;
            }
        }

        public string serialnum
        {
            get
            {
                return _serialnum;
            }
            set
            {
                _serialnum = value;
            }
        }

        public string moduletype
        {
            get
            {
                return _moduletype;
            }
            set
            {
                _moduletype = value;
            }
        }

        public bool hasassurance
        {
            get
            {
                return _hasassurance;
            }
            set
            {
                _hasassurance = value;
            }
        }

        public double startf
        {
            get
            {
                return _startf;
            }
            set
            {
                _startf = value;
            }
        }
        public double stopf 
        {
            get
            {
                return _stopf;
            }
            set
            {
                _stopf = value;
            }
        }
        public double deltaf 
        {
            get
            {
                return _deltaf;
            }
            set
            {
                _deltaf = value;
            }
        }

        public int numpoints 
        {
            get
            {
                return _numpoints;
            }
            set
            {
                _numpoints = value;
            }
        }

        public List<double> frequencies 
        {
            get
            {
                return _frequencies;
            }
            set
            {
                _frequencies = value;
            }
        }

        public NMath.DoubleComplexVector Load1L 
        {
            get
            {
                return _Load1L;
            }
            set
            {
                _Load1L = value;
            }
        }
        public NMath.DoubleComplexVector Load1R
        {
            get
            {
                return _Load1R;
            }
            set
            {
                _Load1R = value;
            }
        }
        public NMath.DoubleComplexVector OpenL
        {
            get
            {
                return _OpenL;
            }
            set
            {
                _OpenL = value;
            }
        }
        public NMath.DoubleComplexVector OpenR
        {
            get
            {
                return _OpenR;
            }
            set
            {
                _OpenR = value;
            }
        }
        public NMath.DoubleComplexVector ShortL 
        {
            get
            {
                return _ShortL;
            }
            set
            {
                _ShortL = value;
            }
        }
        public NMath.DoubleComplexVector ShortR 
        {
            get
            {
                return _ShortR;
            }
            set
            {
                _ShortR = value;
            }
        }
        public NMath.DoubleComplexVector Thru111 
        {
            get
            {
                return _Thru111;
            }
            set
            {
                _Thru111 = value;
            }
        }
        public NMath.DoubleComplexVector Thru112 
        {
            get
            {
                return _Thru112;
            }
            set
            {
                _Thru112 = value;
            }
        }
        public NMath.DoubleComplexVector Thru121 
        {
            get
            {
                return _Thru121;
            }
            set
            {
                _Thru121 = value;
            }
        }
        public NMath.DoubleComplexVector Thru122 
        {
            get
            {
                return _Thru122;
            }
            set
            {
                _Thru122 = value;
            }
        }
        public NMath.DoubleComplexVector Load2L
        {
            get
            {
                return _Load2L;
            }
            set
            {
                _Load2L = value;
            }
        }
        public NMath.DoubleComplexVector Load2R
        {
            get
            {
                return _Load2R;
            }
            set
            {
                _Load2R = value;
            }
        }
        public NMath.DoubleComplexVector Load3L
        {
            get
            {
                return _Load3L;
            }
            set
            {
                _Load3L = value;
            }
        }
        public NMath.DoubleComplexVector Load3R
        {
            get
            {
                return _Load3R;
            }
            set
            {
                _Load3R = value;
            }
        }
        public NMath.DoubleComplexVector Thru211
        {
            get
            {
                return _Thru211;
            }
            set
            {
                _Thru211 = value;
            }
        }
        public NMath.DoubleComplexVector Thru212
        {
            get
            {
                return _Thru212;
            }
            set
            {
                _Thru212 = value;
            }
        }
        public NMath.DoubleComplexVector Thru221
        {
            get
            {
                return _Thru221;
            }
            set
            {
                _Thru221 = value;
            }
        }
        public NMath.DoubleComplexVector Thru222
        {
            get
            {
                return _Thru222;
            }
            set
            {
                _Thru222 = value;
            }
        }
        public NMath.DoubleComplexVector Thru311
        {
            get
            {
                return _Thru311;
            }
            set
            {
                _Thru311 = value;
            }
        }
        public NMath.DoubleComplexVector Thru312
        {
            get
            {
                return _Thru312;
            }
            set
            {
                _Thru312 = value;
            }
        }
        public NMath.DoubleComplexVector Thru321
        {
            get
            {
                return _Thru321;
            }
            set
            {
                _Thru321 = value;
            }
        }
        public NMath.DoubleComplexVector Thru322
        {
            get
            {
                return _Thru322;
            }
            set
            {
                _Thru322 = value;
            }
        }
        public NMath.DoubleComplexVector Thru411
        {
            get
            {
                return _Thru411;
            }
            set
            {
                _Thru411 = value;
            }
        }
        public NMath.DoubleComplexVector Thru412
        {
            get
            {
                return _Thru412;
            }
            set
            {
                _Thru412 = value;
            }
        }
        public NMath.DoubleComplexVector Thru421
        {
            get
            {
                return _Thru421;
            }
            set
            {
                _Thru421 = value;
            }
        }
        public NMath.DoubleComplexVector Thru422
        {
            get
            {
                return _Thru422;
            }
            set
            {
                _Thru422 = value;
            }
        }
        public NMath.DoubleComplexVector Assurance11
        {
            get
            {
                return _Assurance11;
            }
            set
            {
                _Assurance11 = value;
            }
        }
        public NMath.DoubleComplexVector Assurance12
        {
            get
            {
                return _Assurance12;
            }
            set
            {
                _Assurance12 = value;
            }
        }
        public NMath.DoubleComplexVector Assurance21
        {
            get
            {
                return _Assurance21;
            }
            set
            {
                _Assurance21 = value;
            }
        }
        public NMath.DoubleComplexVector Assurance22
        {
            get
            {
                return _Assurance22;
            }
            set
            {
                _Assurance22 = value;
            }
        }
               
        /// <summary>
        /// Setting this path makes every later read and write act on another file;
        /// LoadCharacterizationFile also copies into this path and backs it up.
        /// </summary>
        public string CurrentACD
        {
            get
            {
                return currentacd;
            }
            set
            {
                currentacd = value;
            }
        }

        /// <summary>
        /// Per-standard scale factors filled by ConvertBinaryToXML and indexed by the numeric value
        /// of the std enum; the 16 slots cover the larger of the two coefficient counts read there,
        /// while a version 3 file fills only the first 10.
        /// </summary>
        public double[] re = new double[16];
        public double[] im = new double[16];

        /// <summary>
        /// Both paths are joined by plain string concatenation, so AutocalPath must end in a
        /// separator: an AutocalPath of cal\ gives cal\Selected.acd. Nothing is read from disk
        /// here.
        /// </summary>
        public Characterization(string AutocalPath, string DefaultData, ISystemControl sysCtrl)
            :base(sysCtrl)
        {
            currentacd = AutocalPath + "Selected.acd";
            // DefaultData is expected without a trailing separator, because one is added before
            // AutoCal.
            loadeddir = DefaultData + "\\AutoCal\\";
        }

        /// <summary>
        /// Reads Serial, Start and Stop in that order, each through a separate reopen of the
        /// working file. Because getstrelement returns true or throws, a missing or unparsable
        /// element lands in the catch, which clears serialnum and returns false, while startf and
        /// stopf keep whatever was set before the failure.
        /// </summary>
        public bool readSerial()
        {
            string st = "";
            FileStream fs = null;
            bool retb;

            try
            {
                //set the variables to a default value
                serialnum = "";

                retb = getstrelement(ref fs, ref st, "Serial");
                if (retb)
                {
                    serialnum = st;
                }

                // Unlike readStartFreq and readStopFreq, a failure here leaves startf and stopf at
                // their earlier values instead of setting them to -1.
                retb = getstrelement(ref fs, ref st, "Start");
                if (retb)
                {
                    startf = Convert.ToDouble(st,CultureInfo.InvariantCulture);
                }
                retb = getstrelement(ref fs, ref st, "Stop");
                if (retb)
                {
                    stopf = Convert.ToDouble(st,CultureInfo.InvariantCulture);
                }

                // The stream was already closed by the using block inside getstrelement; closing
                // it again has no effect.
                if (fs != null)
                {
                    fs.Close();
                }
            }
            catch (System.Exception ex)
            {
                if (fs != null)
                {
                    fs.Close();
                }
                retb = false;
                serialnum = "";
                exx = ex;
            }
            return retb;
        }
        /// <summary>
        /// Same pattern as readSerial for the Module.Type element; moduletype is cleared first, so
        /// it is empty after any failure.
        /// </summary>
        public bool readModuleType()
        {
            string sr = "";
            FileStream fs = null;
            bool retb;

            try
            {
                moduletype = "";

                retb = getstrelement(ref fs, ref sr, "Module.Type");
                if (retb)
                {
                    moduletype = sr;
                }

                if (fs != null)
                {
                    fs.Close();
                }
            }
            catch (System.Exception ex)
            {
                if (fs != null)
                {
                    fs.Close();
                }
                retb = false;
                moduletype = "";
                exx = ex;
            }
            return retb;
        }

        /// <summary>
        /// Sets the assurance flag from Assurance.True through the backing field. The flag is set
        /// only for the text TRUE in any letter case, so the True produced by bool formatting in
        /// both writers here matches.
        /// </summary>
        public bool readHasAssurance()
        {
            string sr = "";
            FileStream fs = null;
            bool retb;

            try
            {
                _hasassurance = false;
                retb = getstrelement(ref fs, ref sr, "Assurance.True");
                // The trimmed text is upper-cased before comparing, so true, True and TRUE all
                // match while 1 or yes do not; an empty element leaves the flag false but still
                // returns true.
                if (retb && sr.Length > 0 && sr.ToUpper() == "TRUE")
                {
                    _hasassurance = true;
                }

                if (fs != null)
                {
                    fs.Close();
                }
            }
            catch (System.Exception ex)
            {
                if (fs != null)
                {
                    fs.Close();
                }
                retb = false;
                _hasassurance = false;
                exx = ex;
            }
            return retb;
        }

        /// <summary>
        /// Start is set to 0.0 before reading and to -1 after a failure, so a failed read is
        /// distinguishable from a file holding zero.
        /// </summary>
        public bool readStartFreq()
        {
            string st = "";
            FileStream fs = null;
            bool retb;

            try
            {
                startf = 0.0;
                retb = getstrelement(ref fs, ref st, "Start");
                if (retb)
                {
                    startf = Convert.ToDouble(st,CultureInfo.InvariantCulture);
                }

                if (fs != null)
                {
                    fs.Close();
                }
            }
            catch (System.Exception ex)
            {
                if (fs != null)
                {
                    fs.Close();
                }
                retb = false;
                startf = -1;
                exx = ex;
            }
            return retb;
        }

        /// <summary>
        /// Mirrors readStartFreq for the Stop element, with the same 0.0 and -1 values.
        /// </summary>
        public bool readStopFreq()
        {
            string st = "";
            FileStream fs = null;
            bool retb;

            try
            {
                stopf = 0.0;
                retb = getstrelement(ref fs, ref st, "Stop");
                if (retb)
                {
                    stopf = Convert.ToDouble(st,CultureInfo.InvariantCulture);
                }

                if (fs != null)
                {
                    fs.Close();
                }
            }
            catch (System.Exception ex)
            {
                if (fs != null)
                {
                    fs.Close();
                }
                retb = false;
                stopf = -1;
                exx = ex;
            }
            return retb;
        }

        /// <summary>
        /// Reads NumberPts, sizes frequencies to that many zeros, then reads FreqList and fills the
        /// list only when the number of lines equals the count; otherwise it returns false and the
        /// list stays all zeros. The standard vectors used by readacd are not allocated here.
        /// </summary>
        public bool readFreqList()
        {
            string st = "";
            FileStream fs = null;
            string[] split;
            int ii = 0;
            int length = 0;
            bool isOK = true;

            try
            {
                numpoints = 0;
                isOK= getstrelement(ref fs, ref st, "NumberPts");
                if (isOK)
                {
                    // A negative count makes the List constructor throw, which the catch turns
                    // into false with numpoints reset to 0.
                    numpoints = Convert.ToInt32(st, CultureInfo.InvariantCulture);
                    frequencies = new List<double>(numpoints);

                    for (int i = 0; i < numpoints; i++)
                    {
                        frequencies.Add(0.0);
                    }
                    if (isOK)
                    {
                        isOK = getstrelement(ref fs, ref st, "FreqList");

                    }
                    if (isOK)
                    {
                        // getstrelement has already trimmed the surrounding newlines, so splitting
                        // on LF alone leaves one piece per value, each possibly ending in a CR
                        // that Trim removes. For three points, the text 300 CR LF 310 CR LF 320
                        // gives three pieces and passes the count check. An element with no values
                        // still splits into one empty piece, so a count of 0 fails that check.
                        split = st.Split('\n');
                        length = split.Length;

                        if (length == numpoints)
                        {
                            for (ii = 0; ii < length; ii++)
                            {
                                // Parsing uses the invariant culture, so values must use a dot as
                                // the decimal separator whatever the machine culture is; a bad
                                // value throws into the catch.
                                frequencies[ii]=Convert.ToDouble(split[ii].Trim(),System.Globalization.CultureInfo.InvariantCulture);
                            }
                        }
                        else
                        {
                            isOK = false;
                        }
                    }
                }
                if (fs != null)
                {
                    fs.Close();
                }
            }
            catch (System.Exception ex)
            {
                if (fs != null)
                {
                    fs.Close();
                }
                isOK = false;
                numpoints = 0;
                exx = ex;
            }
            return isOK;
        }

        /// <summary>
        /// Reads the whole working file into this object in a fixed order: the header fields, then
        /// allocation of every vector, then the frequency list and the standards. Each step runs
        /// only while retv is still true, so the first false stops further reading but keeps what
        /// was already stored. A false comes from a count mismatch or a malformed pair, while a
        /// missing element or an unparsable number throws and is rethrown as a generic exception,
        /// so callers must handle both outcomes.
        /// </summary>
        public bool readacd()
        {
            bool retv = false;
            string st = "";
            string[] split;
            int length = 0;
            int done = 0;
            FileStream stdfs = null;

            try
            {
                retv = getstrelement(ref stdfs, ref st, "Version");
                if (retv)
                {
                    version = st;
                    done = done + 1;
                }
                if (retv)
                {
                    retv = getstrelement(ref stdfs, ref st, "Serial");
                }
                if (retv)
                {
                    serialnum = st;
                    done = done + 1;
                }
                if (retv)
                {
                    retv = getstrelement(ref stdfs, ref st, "Module.Type");
                }
                if (retv)
                {
                    moduletype = st;
                    done = done + 1;
                }
                // Cleared before Assurance.True is read, so the flag never carries over from an
                // earlier file once reading has begun.
                _hasassurance = false;
                if (retv)
                {
                    retv = getstrelement(ref stdfs, ref st, "Assurance.True");
                }
                if (retv)
                {
                    // Any text other than TRUE in some letter case leaves the flag false but still
                    // counts as a successful read.
                    if (st.Length > 0 && st.ToUpper() == "TRUE")
                    {
                        _hasassurance = true;
                    }
                    done = done + 1;
                }
                if (retv)
                {
                    retv = getstrelement(ref stdfs, ref st, "Start");
                }
                if (retv)
                {
                    startf = Convert.ToDouble(st,System.Globalization.CultureInfo.InvariantCulture);
                    done = done + 1;
                }
                if (retv)
                {
                    retv = getstrelement(ref stdfs, ref st, "Stop");
                }
                if (retv)
                {
                    stopf = Convert.ToDouble(st,System.Globalization.CultureInfo.InvariantCulture);
                    done = done + 1;
                }
                if (retv)
                {
                    retv = getstrelement(ref stdfs, ref st, "Deltaf");
                }
                if (retv)
                {
                    deltaf = Convert.ToDouble(st,System.Globalization.CultureInfo.InvariantCulture);
                    done = done + 1;
                }
                if (retv)
                {
                    retv = getstrelement(ref stdfs, ref st, "NumberPts");
                }
                if (retv)
                {
                    numpoints = Convert.ToInt32(st,System.Globalization.CultureInfo.InvariantCulture);
                    done = done + 1;
                }
                if (retv)
                {
                // Every vector is allocated here at numpoints entries, including the
                // module-specific and assurance ones that may never be filled. An allocation
                // failure, such as one caused by a negative count, becomes false instead of an
                // exception.
                try
                {
                    // frequencies gets numpoints zero placeholders so that the indexed assignments
                    // made after FreqList is read stay in range.
                    frequencies = new List<double>(numpoints);
                    for (int i = 0; i < numpoints; i++)
                    {
                        frequencies.Add( 0.0);
                    }

                    Load1L = new CenterSpace.NMath.Core.DoubleComplexVector (numpoints);
                    Load1R = new CenterSpace.NMath.Core.DoubleComplexVector(numpoints);
                    OpenL = new CenterSpace.NMath.Core.DoubleComplexVector(numpoints);
                    OpenR = new CenterSpace.NMath.Core.DoubleComplexVector (numpoints);
                    ShortL = new CenterSpace.NMath.Core.DoubleComplexVector(numpoints);
                    ShortR = new CenterSpace.NMath.Core.DoubleComplexVector (numpoints);
                    Thru111 = new CenterSpace.NMath.Core.DoubleComplexVector(numpoints);
                    Thru112 = new CenterSpace.NMath.Core.DoubleComplexVector(numpoints);
                    Thru121 = new CenterSpace.NMath.Core.DoubleComplexVector(numpoints);
                    Thru122 = new CenterSpace.NMath.Core.DoubleComplexVector(numpoints);
                    Load2L = new CenterSpace.NMath.Core.DoubleComplexVector(numpoints);
                    Load2R = new CenterSpace.NMath.Core.DoubleComplexVector(numpoints);
                    Load3L = new CenterSpace.NMath.Core.DoubleComplexVector(numpoints);
                    Load3R = new CenterSpace.NMath.Core.DoubleComplexVector(numpoints);
                    Thru211 = new CenterSpace.NMath.Core.DoubleComplexVector(numpoints);
                    Thru212 = new CenterSpace.NMath.Core.DoubleComplexVector(numpoints);
                    Thru221 = new CenterSpace.NMath.Core.DoubleComplexVector(numpoints);
                    Thru222 = new CenterSpace.NMath.Core.DoubleComplexVector(numpoints);
                    Thru311 = new CenterSpace.NMath.Core.DoubleComplexVector(numpoints);
                    Thru312 = new CenterSpace.NMath.Core.DoubleComplexVector(numpoints);
                    Thru321 = new CenterSpace.NMath.Core.DoubleComplexVector(numpoints);
                    Thru322 = new CenterSpace.NMath.Core.DoubleComplexVector(numpoints);
                    Thru411 = new CenterSpace.NMath.Core.DoubleComplexVector(numpoints);
                    Thru412 = new CenterSpace.NMath.Core.DoubleComplexVector(numpoints);
                    Thru421 = new CenterSpace.NMath.Core.DoubleComplexVector (numpoints);
                    Thru422 = new CenterSpace.NMath.Core.DoubleComplexVector (numpoints);
                    Assurance11 = new CenterSpace.NMath.Core.DoubleComplexVector(numpoints);
                    Assurance12 = new CenterSpace.NMath.Core.DoubleComplexVector(numpoints);
                    Assurance21 = new CenterSpace.NMath.Core.DoubleComplexVector(numpoints);
                    Assurance22 = new CenterSpace.NMath.Core.DoubleComplexVector(numpoints);
                 }
                 catch 
                 {
                    retv = false;
                 }
                }

                if (retv)
                {
                    retv = getstrelement(ref stdfs, ref st, "FreqList");
                }
                if (retv)
                {
                    // Same check as readFreqList: after trimming, N values give N lines, so a file
                    // whose list and NumberPts disagree is rejected.
                    split = st.Split('\n');
                    length = split.Length;

                    if (length == numpoints)
                    {
                        for (int i = 0; i < length; i++)
                        {
                            frequencies[i] = Convert.ToDouble (split[i].Trim (), System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }
                    else
                        retv = false;
                }
                if (retv)
                {
                    done = done + 1;
                }
                // Load1, Open, Short and the first thru set are read for every module type.
                // convertfloatcomplex fails when a standard has a line count other than NumberPts
                // or any line is not a single comma-separated pair.
                if (retv)
                {
                    retv = getstrelement(ref stdfs, ref st, "Load1.L");
                }
                if (retv)
                {
                    retv = this.convertfloatcomplex(st, this.Load1L);
                }
                if (retv)
                {
                    done = done + 1;
                }
                if (retv)
                {
                    retv = getstrelement(ref stdfs, ref st, "Load1.R");
                }
                if (retv)
                {
                    retv = this.convertfloatcomplex(st, this.Load1R);
                }
                if (retv)
                {
                    done = done + 1;
                }
                if (retv)
                {
                    retv = getstrelement(ref stdfs, ref st, "Open.L");
                }
                if (retv)
                {
                    retv = this.convertfloatcomplex(st, this.OpenL);
                }
                if (retv)
                {
                    done = done + 1;
                }
                if (retv)
                {
                    retv = getstrelement(ref stdfs, ref st, "Open.R");
                }
                if (retv)
                {
                    retv = this.convertfloatcomplex(st, this.OpenR);
                }
                if (retv)
                {
                    done = done + 1;
                }
                if (retv)
                {
                    retv = getstrelement(ref stdfs, ref st, "Short.L");
                }
                if (retv)
                {
                    retv = this.convertfloatcomplex(st, this.ShortL);
                }
                if (retv)
                {
                    done = done + 1;
                }
                if (retv)
                {
                    retv = getstrelement(ref stdfs, ref st, "Short.R");
                }
                if (retv)
                {
                    retv = this.convertfloatcomplex(st, this.ShortR);
                }
                if (retv)
                {
                    done = done + 1;
                }
                if (retv)
                {
                    retv = getstrelement(ref stdfs, ref st, "Thru1.11");
                }
                if (retv)
                {
                    retv = this.convertfloatcomplex(st, this.Thru111);
                }
                if (retv)
                {
                    done = done + 1;
                }
                if (retv)
                {
                    retv = getstrelement(ref stdfs, ref st, "Thru1.12");
                }
                if (retv)
                {
                    retv = this.convertfloatcomplex(st, this.Thru112);
                }
                if (retv)
                {
                    done = done + 1;
                }
                if (retv)
                {
                    retv = getstrelement(ref stdfs, ref st, "Thru1.21");
                }
                if (retv)
                {
                    retv = this.convertfloatcomplex(st, this.Thru121);
                }
                if (retv)
                {
                    done = done + 1;
                }
                if (retv)
                {
                    retv = getstrelement(ref stdfs, ref st, "Thru1.22");
                }
                if (retv)
                {
                    retv = this.convertfloatcomplex(st, this.Thru122);
                }
                if (retv)
                {
                    done = done + 1;
                }
                // The second and third loads and three further thru sets are read only for the
                // three module-type strings tested here; for other types those vectors stay as
                // freshly allocated. ConvertBinaryToXML never sets any of these three strings and
                // never writes these elements, so converted binary files skip this block.
                if (moduletype == "TopShelf" || moduletype == "TopShelf70" || moduletype == "TopShelf40")

                {
                    {
                       if (retv)
                       {
                           retv = getstrelement(ref stdfs, ref st, "Load2.L");
                       }
                       if (retv)
                       {
                           retv = this.convertfloatcomplex(st, this.Load2L);
                       }
                       if (retv)
                       {
                           done = done + 1;
                       }
                       if (retv)
                       {
                           retv = getstrelement(ref stdfs, ref st, "Load2.R");
                       }
                       if (retv)
                       {
                           retv = this.convertfloatcomplex(st, this.Load2R);
                       }
                       if (retv)
                       {
                           done = done + 1;
                       }
                       if (retv)
                       {
                           retv = getstrelement(ref stdfs, ref st, "Load3.L");
                       }
                       if (retv)
                       {
                           retv = this.convertfloatcomplex(st, this.Load3L);
                       }
                       if (retv)
                       {
                           done = done + 1;
                       }
                       if (retv)
                       {
                           retv = getstrelement(ref stdfs, ref st, "Load3.R");
                       }
                       if (retv)
                       {
                           retv = this.convertfloatcomplex(st, this.Load3R);
                       }
                       if (retv)
                       {
                           done = done + 1;
                       }
                       if (retv)
                       {
                           retv = getstrelement(ref stdfs, ref st, "Thru2.11");
                       }
                       if (retv)
                       {
                           retv = this.convertfloatcomplex(st, this.Thru211);
                       }
                       if (retv)
                       {
                           done = done + 1;
                       }
                       if (retv)
                       {
                           retv = getstrelement(ref stdfs, ref st, "Thru2.12");
                       }
                       if (retv)
                       {
                           retv = this.convertfloatcomplex(st, this.Thru212);
                       }
                       if (retv)
                       {
                           done = done + 1;
                       }
                       if (retv)
                       {
                           retv = getstrelement(ref stdfs, ref st, "Thru2.21");
                       }
                       if (retv)
                       {
                           retv = this.convertfloatcomplex(st, this.Thru221);
                       }
                       if (retv)
                       {
                           done = done + 1;
                       }
                       if (retv)
                       {
                           retv = getstrelement(ref stdfs, ref st, "Thru2.22");
                       }
                       if (retv)
                       {
                           retv = this.convertfloatcomplex(st, this.Thru222);
                       }
                       if (retv)
                       {
                           done = done + 1;
                       }
                       if (retv)
                       {
                           retv = getstrelement(ref stdfs, ref st, "Thru3.11");
                       }
                       if (retv)
                       {
                           retv = this.convertfloatcomplex(st, this.Thru311);
                       }
                       if (retv)
                       {
                           done = done + 1;
                       }
                       if (retv)
                       {
                           retv = getstrelement(ref stdfs, ref st, "Thru3.12");
                       }
                       if (retv)
                       {
                           retv = this.convertfloatcomplex(st, this.Thru312);
                       }
                       if (retv)
                       {
                           done = done + 1;
                       }
                       if (retv)
                       {
                           retv = getstrelement(ref stdfs, ref st, "Thru3.21");
                       }
                       if (retv)
                       {
                           retv = this.convertfloatcomplex(st, this.Thru321);
                       }
                       if (retv)
                       {
                           done = done + 1;
                       }
                       if (retv)
                       {
                           retv = getstrelement(ref stdfs, ref st, "Thru3.22");
                       }
                       if (retv)
                       {
                           retv = this.convertfloatcomplex(st, this.Thru322);
                       }
                       if (retv)
                       {
                           done = done + 1;
                       }
                       if (retv)
                       {
                           retv = getstrelement(ref stdfs, ref st, "Thru4.11");
                       }
                       if (retv)
                       {
                           retv = this.convertfloatcomplex(st, this.Thru411);
                       }
                       if (retv)
                       {
                           done = done + 1;
                       }
                       if (retv)
                       {
                           retv = getstrelement(ref stdfs, ref st, "Thru4.12");
                       }
                       if (retv)
                       {
                           retv = this.convertfloatcomplex(st, this.Thru412);
                       }
                       if (retv)
                       {
                           done = done + 1;
                       }
                       if (retv)
                       {
                           retv = getstrelement(ref stdfs, ref st, "Thru4.21");
                       }
                       if (retv)
                       {
                           retv = this.convertfloatcomplex(st, this.Thru421);
                       }
                       if (retv)
                       {
                           done = done + 1;
                       }
                       if (retv)
                       {
                           retv = getstrelement(ref stdfs, ref st, "Thru4.22");
                       }
                       if (retv)
                       {
                           retv = this.convertfloatcomplex(st, this.Thru422);
                       }
                       if (retv)
                       {
                           done = done + 1;
                       }

                    }
                   }
                // Assurance standards are read only when Assurance.True held TRUE.
                // ConvertBinaryToXML writes these four elements exactly when it sets that flag, so
                // converted files and this check agree.
                if (_hasassurance == true)
                {
                    if (retv)
                    {
                        retv = getstrelement(ref stdfs, ref st, "Assurance.11");
                    }
                    if (retv)
                    {
                        retv = this.convertfloatcomplex(st, this.Assurance11);
                    }
                    if (retv)
                    {
                        done = done + 1;
                    }
                    if (retv)
                    {
                        retv = getstrelement(ref stdfs, ref st, "Assurance.12");
                    }
                    if (retv)
                    {
                        retv = this.convertfloatcomplex(st, this.Assurance12);
                    }
                    if (retv)
                    {
                        done = done + 1;
                    }
                    if (retv)
                    {
                        retv = getstrelement(ref stdfs, ref st, "Assurance.21");
                    }
                    if (retv)
                    {
                        retv = this.convertfloatcomplex(st, this.Assurance21);
                    }
                    if (retv)
                    {
                        done = done + 1;
                    }
                    if (retv)
                    {
                        retv = getstrelement(ref stdfs, ref st, "Assurance.22");
                    }
                    if (retv)
                    {
                        retv = this.convertfloatcomplex(st, this.Assurance22);
                    }
                    if (retv)
                    {
                        done = done + 1;
                    }
                }

            }

            catch (System.Exception ex)
            {
                // The stream is null here unless getstrelement assigned it; closing a stream
                // already closed by its using block has no effect.
                if (stdfs != null)
                {
                    stdfs.Close();
                }
                retv = false;
                exx = ex;
                // A new exception with a fixed message replaces the caught one, which is kept only
                // in exx; LoadCharacterizationFile catches it and treats it as a failed read.
                throw new Exception("Error reading Autocal Characterizaton File");

            }

            return retv;

        }


        /// <summary>
        /// Returns whether the directory exists after an attempt to create it. An empty path
        /// returns false without touching the disk, a null path fails creation and also returns
        /// false, and any error from CreateDirectory is swallowed because the final Exists check
        /// decides the result.
        /// </summary>
        public bool MakeSurePathExists(string path)
        {
            bool test = false;

            if (path != "")
            {
                test = System.IO.Directory.Exists(path);
                if (!test)
                {
                    try
                    {
                        System.IO.Directory.CreateDirectory(path);
                    }
                    catch
                    {

                    }
                    finally
                    {
                        // Runs even when creation threw, so the result reflects the disk rather
                        // than the outcome of the call.
                        test = System.IO.Directory.Exists(path);
                    }
                }
            }
            return test;
        }

 //////////////////////private functions

        bool getstrelement(ref System.IO.FileStream fs, ref string datastring, string elementname)
        {
            // Opens the working file fresh on each call, moves to the first element named
            // elementname anywhere in the document and returns its trimmed text. It returns true
            // or throws: a missing element leaves the reader past the end, and reading content
            // there throws, which becomes a generic exception with the original kept in exx. The
            // caller gets the opened stream back through fs, already closed.
            bool retb = false;
            fs = null;
            XmlReader xmr = null;

            try
            {
                using (fs = new FileStream(currentacd, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read))
                {
                    // The reader starts at the top of the file on every call, so the order in
                    // which fields are requested does not matter.
                    fs.Position = 0;

                    using (xmr = System.Xml.XmlReader.Create(fs))
                    {
                        xmr.ReadToFollowing(elementname);
                        // Trim removes the newlines that the writers here place around every
                        // value, so a Start element holding CR LF 300 CR LF yields 300. An element
                        // that has child elements makes this call throw.
                        datastring = xmr.ReadElementContentAsString().Trim();
                        retb = true;
                        xmr.Close();
                    }
                    fs.Close();
                }

            }

            catch (System.Exception ex)
            {
                if (fs != null)
                {
                    fs.Close();
                }
                if (xmr != null)
                {
                    xmr.Close();
                }
                datastring = "";
                exx = ex;
                throw new Exception("Error Searching for Characterization File Field");
            }
            return retb;
        }


        /// <summary>
        /// Parses one standard's text into the given vector in place, one line per point, each line
        /// holding a real and an imaginary part separated by one comma. It returns false when the
        /// line count differs from numpoints or a line does not have exactly two parts, and points
        /// already written stay written. A part that is not a number throws.
        /// </summary>
        bool convertfloatcomplex(string str, CenterSpace.NMath.Core.DoubleComplexVector acdsparam)
        {
            bool retb = true;

            retb = true;
            // A three-point standard arrives as three LF-separated lines such as 0.5, -0.25, and a
            // CR left on a line is removed by the Trim on its parts.
            string[] split = str.Split('\n');
            string[] numpair;
            int length = split.Length;
            int length2;

            if (length == numpoints)
            {
                int i = 0;
                retb = true;
                while (i < length && retb != false)
                {
                    numpair = split[i].Split(',');
                    length2 = numpair.Length;
                    // A line with no comma or with two commas gives a part count other than 2, so
                    // the loop ends without advancing i.
                    if (length2 == 2)
                    {
                        CenterSpace.NMath.Core.DoubleComplex dc;
                        dc.Real = Convert.ToDouble(numpair[0].Trim(),CultureInfo.InvariantCulture);
                        dc.Imag = Convert.ToDouble(numpair[1].Trim(),CultureInfo.InvariantCulture);
                        // Writes into the vector object passed in, which is the same instance the
                        // property holds, so only the success flag needs to be returned.
                        acdsparam[i] = dc;
                        i = i + 1;
                    }
                    else
                    {
                        retb = false;
                    }
                }
            }
            else
            {
                retb = false;
            } return retb;

        }

        /// <summary>
        /// Installs a characterization file. It places a copy or XML conversion under loadeddir,
        /// makes it the working file while keeping the previous working file as temp.acd, and
        /// parses it with readacd. When parsing fails, it restores the previous working file from
        /// temp.acd, or deletes the working file when there was none, and posts a warning; on
        /// success it posts a completion message. Any other exception returns false.
        /// </summary>
        public bool LoadCharacterizationFile(string filename)
        {
            bool retbb = true;
            BinaryReader br = null;
            string[] split = filename.Split("\\".ToCharArray());
            int pointer = split.Length;
            string onlyfilename = split[pointer - 1];


            try
            {

                string loaded_acd_filename = loadeddir + onlyfilename;
                string tempsacd = loadeddir + "temp.acd";

                
                // The case-insensitive comparison skips the copy when the source already is the
                // installed copy, since File.Copy onto the same file throws.
                if (String.Compare(filename, loaded_acd_filename, true) != 0)
                {
                    FileAttributes fattr;
                    if (System.IO.File.Exists(loaded_acd_filename))
                    {
                        fattr = System.IO.File.GetAttributes(loaded_acd_filename);
                        // XOR removes the bit here only because the bit is known to be set, so
                        // ReadOnly with Archive becomes Archive. This lets the following overwrite
                        // succeed.
                        if ((fattr & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            fattr = fattr ^ FileAttributes.ReadOnly;
                            System.IO.File.SetAttributes(loaded_acd_filename, fattr);
                        }
                    }
                    // Only the first two bytes are read, as a little-endian UInt16. A value of 2
                    // or 3 sends the file through the binary converter, and anything else is
                    // copied unchanged as XML text. A file shorter than two bytes throws, which
                    // the outer catch turns into false.
                    br = new BinaryReader(System.IO.File.OpenRead(filename));
                    int tester = br.ReadUInt16();
                    br.Close();

                    if (tester == 2 || tester == 3)
                    {
                        retbb = ConvertBinaryToXML(filename, loaded_acd_filename);
                    }
                    else
                    {
                        System.IO.File.Copy(filename, loaded_acd_filename, true);
                    }
                }
                // A failed conversion skips the swap, so the working file is left as it was.
                if (retbb)
                {
                    if (System.IO.File.Exists(currentacd))
                    {
                        FileAttributes fattr;
                        fattr = System.IO.File.GetAttributes(currentacd);
                        if ((fattr & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            fattr = fattr ^ FileAttributes.ReadOnly;
                            System.IO.File.SetAttributes(currentacd, fattr);
                        }

                        if (System.IO.File.Exists(tempsacd))
                        {
                            fattr = System.IO.File.GetAttributes(tempsacd);
                            if ((fattr & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                            {
                                fattr = fattr ^ FileAttributes.ReadOnly;
                                System.IO.File.SetAttributes(tempsacd, fattr);
                            }
                        }
                        // Backs up the working file before it is overwritten; the failure branch
                        // below restores this backup.
                        System.IO.File.Copy(currentacd, tempsacd, true);
                    }
                    System.IO.File.Copy(loaded_acd_filename, currentacd, true);
                }

                bool readok;
                try
                {
                    // readacd can throw as well as return false, and both are treated as a failed
                    // read here.
                    readok = readacd();
                }
                catch (System.Exception rex)
                {
                    exx = rex;
                    readok = false;
                }
                if (readok == false)
                {
                    retbb = false;
                    SysCtrl.InformClientOfDisplayMessage("Failed.  Unable to read characterization.", MTEnum.DisplayInfoType.warning);
                    if (System.IO.File.Exists(tempsacd))
                    {

                        // Restores the previous working file. When there was none, the branch
                        // below removes the file just installed, so no unreadable working file is
                        // left behind.
                        System.IO.File.Copy(tempsacd, currentacd, true);
                    }
                    else
                    {

                        System.IO.File.Delete(currentacd);
                    }
                }
                else
                {
                    SysCtrl.InformClientOfDisplayMessage("Install Completed",MTEnum.DisplayInfoType.warning);
                }
            }

            catch (System.Exception ex)
            {
                // On the normal path the reader is already closed; this only covers an exception
                // between opening and closing it. Exceptions from the copy and restore steps above
                // also end here and return false.
                if (br != null)
                {
                    br.Close();
                }
                retbb = false;
                exx = ex;

            }
            return retbb;

        }


        /// <summary>
        /// Returns the Serial text of any characterization file without touching the working file
        /// or this object's fields. A binary file first has its header converted into
        /// headerTemp.acd in the Autocal directory, which the finally block deletes on every path;
        /// an XML file is read directly. Failures throw a new exception whose message includes the
        /// original.
        /// </summary>
        public string readSerialNum(string filename)
        {
            BinaryReader br = null;
            XmlTextReader tReader = null;
            string temp;
            // The cast requires SysCtrl.SystemPath to be a SystemPath instance, and it runs before
            // the try block, so a mismatch throws uncaught here.
            SystemPath Path = (SystemPath)SysCtrl.SystemPath;
            string serialNum = string.Empty;

            temp = Path.AutocalPath + "headerTemp.acd";

            try
            {
                br = new BinaryReader(File.OpenRead(filename));
                int checkVersion = br.ReadUInt16();
                br.Close();

                // Same first-word check as LoadCharacterizationFile; the return value of the
                // header conversion is not checked, so a failed conversion shows up when the
                // temporary file is read.
                if (checkVersion == 2 || checkVersion == 3)
                {
                    ConvertBinaryHeaderToXML(filename, temp);
                    filename = temp;
                }

                tReader = new XmlTextReader(filename);
                // A null resolver keeps the reader from fetching external entities or DTDs that
                // the file references.
                tReader.XmlResolver = null;
                // From a binary source the serial comes back as lower-case hex, as written by
                // ConvertBinaryHeaderToXML, not as the decimal number stored in the binary file.
                tReader.ReadToFollowing("Serial");
                serialNum = tReader.ReadElementContentAsString().Trim();
                tReader.Close();
            }
            catch (Exception ex)
            {
                if (br != null)
                    br.Close();
                if (tReader != null)
                    tReader.Close();
                throw new Exception("Problem in reading serial number: " + ex);
            }
            finally
            {
                // Runs after both success and failure, and also removes a headerTemp.acd left by
                // an earlier call even when this file was XML.
                if (File.Exists(temp))
                    File.Delete(temp);
            }

            return serialNum;
        }


        /// <summary>
        /// Reads serial, start and stop, module type, assurance flag and frequency list in that
        /// order, without the standards. The &amp;&amp; stops at the first method that returns
        /// false, so later fields keep their previous values. Each of these methods catches its own
        /// exceptions, so this returns a flag and does not throw.
        /// </summary>
        public bool readHeaderInfo()
        {

            if (readSerial() && readModuleType() && readHasAssurance() && readFreqList())
            {
                return true;
            }
            else
            {
                return false;
            }
        }



        /// <summary>
        /// Copies the working file to target, overwriting it. A missing or zero-length working file
        /// returns false without touching target, while copy errors are rethrown rather than
        /// reported as false.
        /// </summary>
        public bool WriteCharacterizationFile(string target)
        {
            bool retb = true;

            if (!File.Exists(currentacd))
            {
                retb = false;
            }

            if (retb)
            {
                FileInfo fi = new FileInfo(currentacd);
                // An empty working file is treated the same as a missing one.
                if (fi.Length == 0)
                {
                    retb = false;
                }
            }

            if (retb)
            {
                try
                {

                    if (File.Exists(target))
                    {
                        FileAttributes fattr;
                        fattr = File.GetAttributes(target);
                        if ((fattr & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            fattr = fattr ^ FileAttributes.ReadOnly;
                            File.SetAttributes(target, fattr);
                        }
                    }
                    File.Copy(currentacd, target, true);
                }
                catch (System.Exception ex)
                {
                    retb = false;
                    throw ex;
                }
            }
            return retb;

        }
//////////////////////////////////
        public enum std
        {
            /// <summary>
            /// The numeric values index re and im, in the order the coefficient pairs appear in the
            /// binary file: the thru S-parameters at 0 to 3, the Open, Short and Load pairs at 4 to
            /// 9, and assurance at 10 to 13. Reordering members changes which coefficients scale
            /// which standard.
            /// </summary>
            ThruS11,
            ThruS12,
            ThruS21,
            ThruS22,
            OpenS11,
            OpenS22,
            ShortS11,
            ShortS22,
            LoadS11,
            LoadS22,
            AssuS11,
            AssuS12,
            AssuS21,
            AssuS22
        };

        /// <summary>
        /// Converts a binary characterization file to the XML layout readacd expects and sets this
        /// object's header fields from it along the way. The file is read strictly in sequence:
        /// header, skipped blocks, per-standard scale pairs, then numpoints Int16 pairs per
        /// standard in the order of the writeStdElement calls. Returns false on any exception after
        /// both files are open, leaving a partly written target.
        /// </summary>
        bool ConvertBinaryToXML(string filename, string target)
        {

            bool retb = true;

            // The files are opened before the try, so a failure to create target or open the
            // source propagates as an exception rather than a false result; target is created or
            // truncated before the source is opened.
            FileStream outfile = System.IO.File.Create(target);
            XmlTextWriter tWriter = new XmlTextWriter(outfile, null);
            FileStream inpfile = System.IO.File.OpenRead(filename);
            BinaryReader br = new BinaryReader(inpfile);

            try
            {

                tWriter.Formatting = System.Xml.Formatting.Indented;
                tWriter.Indentation = 0;

                // Header layout: UInt16 version, UInt16 point count, UInt16 module code, UInt32
                // serial, then three doubles. These values set this object's properties, which the
                // writer helpers below read.
                version = br.ReadUInt16().ToString();
                numpoints = br.ReadUInt16 ();
                UInt16 moduleType = br.ReadUInt16();
                switch(moduleType)
                {
                    // A module code of 6 is the only one that sets the assurance flag; every other
                    // code, including unknown ones, goes to the default branch.
                    case 6:
                        {
                            moduletype = "Lightning20";
                            hasassurance = true;
                        }
                        break;

                    default:
                        {
                            moduletype = "Lightning40";
                            hasassurance = false;
                        }
                        break;
                }
                // serialnum keeps the decimal text of the UInt32 while the XML gets hex, so 255 is
                // written as ff; readacd later replaces serialnum with the hex text. A value above
                // Int32.MaxValue makes int.Parse throw, and the conversion returns false.
                serialnum = br.ReadUInt32().ToString();
                startf = br.ReadDouble();               //start freq MHz
                stopf = br.ReadDouble();                //stop freq  MHz
                deltaf = br.ReadDouble();              //delta frequency MHz (interstep frequency)

                int ii;
                int jj;
                int num;
                int numstd;

                //adding date and time stamp when written head
                DateTime theDate = new DateTime();

                // Date and time use the current culture's short formats and are written as
                // attributes of the root, which readacd does not read.
                theDate = DateTime.Now;

                tWriter.WriteStartElement("AutoCal.Characterization");

                tWriter.WriteAttributeString("Date", theDate.ToShortDateString());
                tWriter.WriteAttributeString("Time", theDate.ToShortTimeString());

                this.writeHeaderElement("Version", this.version, tWriter);
                this.writeHeaderElement("Serial", int.Parse (serialnum, System.Globalization.NumberStyles.Any , System.Globalization.CultureInfo.InvariantCulture).ToString("x"), tWriter);
                this.writeHeaderElement("Module.Type", this.moduletype, tWriter);
                // bool formatting writes True or False, which the case-insensitive TRUE check in
                // readacd accepts.
                this.writeHeaderElement("Assurance.True", this.hasassurance.ToString(), tWriter);
                this.writeHeaderElement("Start", startf.ToString (CultureInfo.InvariantCulture), tWriter);
                this.writeHeaderElement("Stop", stopf.ToString (CultureInfo.InvariantCulture), tWriter);
                this.writeHeaderElement("Deltaf", deltaf.ToString (CultureInfo.InvariantCulture), tWriter);
                this.writeHeaderElement("NumberPts", numpoints.ToString(), tWriter);

                // Written before any standard data is read, from the startf, deltaf and numpoints
                // already set above, so the list does not depend on the rest of the binary file.
                writeFreqElement(tWriter);

                // These four singles and the flag block that follows are read only to advance the
                // reader; their values are discarded.
                for (ii = 0; ii < 4; ii++)    //std offsets
                {
                    br.ReadSingle();
                }

                // version holds the decimal text of the first UInt16, so 3 selects a 15-value skip
                // and 10 coefficient pairs, and any other value a 9-value skip and 16 pairs. In
                // both cases 4 + skip + 2 × pairs singles follow the header: 4 + 15 + 20 = 39 and
                // 4 + 9 + 32 = 45.
                if (Convert.ToInt16(version , CultureInfo.InvariantCulture) == 3)   
                {
                    num = 15;        //std unused
                    numstd = 10;     //stds
                }
                else
                {
                    num = 9;        //std unused
                    numstd = 16;    //stds
                }

                for (ii = 0; ii < num; ii++)             //flags set or not set
                {
                    br.ReadSingle();
                }

                // Each stored single is divided by 32767, so a stored 32767 gives a factor of 1.0
                // and a stored 16383.5 gives 0.5.
                for (jj = 0; jj < numstd; jj++)       //calc std co-effs
                {
                    re[jj] = br.ReadSingle() / 32767.0f;   //fix point to 0.5v full scale.
                    im[jj] = br.ReadSingle() / 32767.0f;
                }

                // These calls must stay in the file's storage order, since each one consumes
                // numpoints pairs of Int16 from the same reader; the std argument only picks the
                // scale factors.
                writeStdElement ("Thru1.11", std.ThruS11, tWriter, br);
                writeStdElement("Thru1.12", std.ThruS12, tWriter, br);
                writeStdElement("Thru1.21", std.ThruS21, tWriter, br);
                writeStdElement("Thru1.22", std.ThruS22, tWriter, br);
                writeStdElement("Open.L", std.OpenS11, tWriter, br);
                writeStdElement("Open.R", std.OpenS22, tWriter, br);
                writeStdElement("Short.L", std.ShortS11, tWriter, br);
                writeStdElement("Short.R", std.ShortS22, tWriter, br);
                writeStdElement("Load1.L", std.LoadS11, tWriter, br);
                writeStdElement("Load1.R", std.LoadS22, tWriter, br);

                 // Only module code 6 carries the four assurance standards; for other codes they
                 // are neither read nor written, matching the flag written above.
                 if (moduleType == 6)
                 {
                    writeStdElement ("Assurance.11", std.AssuS11, tWriter, br);
                    writeStdElement ("Assurance.12", std.AssuS12, tWriter, br);
                    writeStdElement("Assurance.21", std.AssuS21, tWriter, br);
                    writeStdElement ("Assurance.22", std.AssuS22, tWriter, br);
                 }

                 // Ends the root element explicitly, then closes the writer and the streams; the
                 // catch repeats these closes on the failure path.
                 tWriter.WriteEndElement();
                 tWriter.Close();
                 inpfile.Close();
                 br.Close();
                 outfile.Close();
            }
            catch (System.Exception ex)
            {
                retb = false;
                exx = ex;
                if (tWriter != null)
                    tWriter.Close();
                if (inpfile != null)
                    inpfile.Close();
                if (br != null)
                    br.Close();
                if (outfile != null)
                    outfile.Close();
            }
            return retb;
        }

        /// <summary>
        /// Same header handling as ConvertBinaryToXML, but it stops before the frequency list and
        /// the standards, and reads the header into locals, so this object's values stay as they
        /// were. No closing root element is written before Close.
        /// </summary>
        bool ConvertBinaryHeaderToXML(string filename, string target)
        {
            bool retb = true;
            string version, moduletype, serialnum;
            int numpoints;
            bool hasassurance;
            double startf, stopf, deltaf;

            // As in ConvertBinaryToXML, the files are opened before the try, so failures to open
            // them reach the caller as exceptions.
            FileStream outfile = System.IO.File.Create(target);
            XmlTextWriter tWriter = new XmlTextWriter(outfile, null);
            FileStream inpfile = System.IO.File.OpenRead(filename);
            BinaryReader br = new BinaryReader(inpfile);

            try
            {
                tWriter.Formatting = System.Xml.Formatting.Indented;
                tWriter.Indentation = 0;

                version = br.ReadUInt16().ToString();
                numpoints = br.ReadUInt16();
                UInt16 moduleType = br.ReadUInt16();
                switch (moduleType)
                {
                    case 6:
                        {
                            moduletype = "Lightning20";
                            hasassurance = true;
                        }
                        break;

                    default:
                        {
                            moduletype = "Lightning40";
                            hasassurance = false;
                        }
                        break;
                }
                serialnum = br.ReadUInt32().ToString();
                startf = br.ReadDouble();
                stopf = br.ReadDouble();
                deltaf = br.ReadDouble();

                //adding date and time stamp when written head
                DateTime theDate = new DateTime();

                theDate = DateTime.Now;

                tWriter.WriteStartElement("AutoCal.Characterization");

                tWriter.WriteAttributeString("Date", theDate.ToShortDateString());
                tWriter.WriteAttributeString("Time", theDate.ToShortTimeString());

                this.writeHeaderElement("Version", version, tWriter);
                // The serial is written as lower-case hex, so 255 appears as ff; this is the form
                // readSerialNum returns for binary sources.
                this.writeHeaderElement("Serial", int.Parse(serialnum, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture).ToString("x"), tWriter);
                this.writeHeaderElement("Module.Type", moduletype, tWriter);
                this.writeHeaderElement("Assurance.True", hasassurance.ToString(), tWriter);
                this.writeHeaderElement("Start", startf.ToString(), tWriter);
                this.writeHeaderElement("Stop", stopf.ToString(), tWriter);
                this.writeHeaderElement("Deltaf", deltaf.ToString(), tWriter);
                this.writeHeaderElement("NumberPts", numpoints.ToString(), tWriter);

                tWriter.Close();
                inpfile.Close();
                br.Close();
                outfile.Close();
            }
            catch (System.Exception ex)
            {
                retb = false;
                exx = ex;
                if (tWriter != null)
                    tWriter.Close();
                if (inpfile != null)
                    inpfile.Close();
                if (br != null)
                    br.Close();
                if (outfile != null)
                    outfile.Close();
            }
            return retb;
        }

        /// <summary>
        /// Wraps value in newlines inside its element, so NumberPts holding 201 is written as CR LF
        /// 201 CR LF between its tags; getstrelement's Trim strips them on reading.
        /// </summary>
        void writeHeaderElement (string name, string value, XmlTextWriter wr)
        {
            wr.WriteStartElement(name);
            wr.WriteString(Environment.NewLine);
            wr.WriteString(value);
            wr.WriteString(Environment.NewLine);
            wr.WriteEndElement();
        }

        /// <summary>
        /// The frequencies are computed, not read. For example, start 300 and delta 10 give 300,
        /// 310, 320 and so on. Formatting uses the invariant culture.
        /// </summary>
        void writeFreqElement(XmlTextWriter wr)
        {
            wr.WriteStartElement("FreqList");
            wr.WriteString(Environment.NewLine);

            // Relies on the numpoints, startf and deltaf fields, so those must be set before this
            // call. Each value is computed from its index rather than by repeated addition, so
            // rounding errors do not build up along the list.
            for (int i = 0; i < this.numpoints; i++)
            {
                wr.WriteString(Convert.ToString(startf + deltaf * i, CultureInfo.InvariantCulture));
                wr.WriteString(Environment.NewLine);
            }
            wr.WriteEndElement();
        }

        /// <summary>
        /// Reads numpoints Int16 real-imaginary pairs from br and writes each one scaled by the
        /// factors for calStd, one point per line as real, comma, space, imaginary. For example,
        /// raw values 200 and -100 with factors 0.5 and 0.25 are written as 100, -25.
        /// </summary>
        void writeStdElement (string name,std calStd, XmlTextWriter wr, BinaryReader br)
        {
            wr.WriteStartElement(name);
            wr.WriteString(Environment.NewLine);

            for (int i = 0; i < numpoints; i++)
            {
                // C# evaluates operands left to right, so the first ReadInt16 is the real part and
                // the second the imaginary part; Int16 times float gives a float, formatted in the
                // invariant culture.
                wr.WriteString(Convert.ToString(br.ReadInt16() * re [(int)calStd], CultureInfo.InvariantCulture) + ", " + Convert.ToString(br.ReadInt16() * im[(int)calStd], CultureInfo.InvariantCulture));
                wr.WriteString(Environment.NewLine);
            }
            wr.WriteEndElement();
        }

        /// <summary>
        /// Starts a new working file as XML text written line by line: a root start tag with date
        /// and time, the header elements, then FreqList from the parameter. FileMode.Create
        /// truncates any existing file, so this call must come first, followed by writestandarddata
        /// for each standard and then closeacdfile; until closeacdfile runs, the file is not
        /// well-formed XML.
        /// </summary>
        public bool writeacdheader(List<double> frequencies)
        {

            bool retb = true;
            string buildstr;
            FileStream fs = null;
            StreamWriter sw = null;

            try
            {
                using (fs = new System.IO.FileStream(currentacd, System.IO.FileMode.Create,System.IO.FileAccess.Write, FileShare.None))
                {
                    using (sw = new StreamWriter(fs))
                    {
                        string quote = "\"";
                        sw.NewLine = Environment.NewLine;
                        DateTime theDate = new DateTime();

                        theDate = DateTime.Now;

                        // The root name and its attributes are built as one string and passed as
                        // the element name, so writeelement produces the root start tag with its
                        // Date and Time attributes; the date and time use the current culture's
                        // short formats.
                        buildstr = "Autocal.Characterization Date=" + quote + theDate.ToString("d") + quote + " Time=" + quote + theDate.ToString("t") + quote;

                        this.writeelement(ref sw, buildstr, true);
                        this.writeelement(ref sw, "Version", true);
                        // The version written is versionTH, not the version property.
                        sw.WriteLine(versionTH);
                        this.writeelement(ref sw, "Version", false);
                        this.writeelement(ref sw, "Serial", true);
                        // Values are written without XML escaping, so serial and module text must
                        // not contain < or &.
                        sw.WriteLine(serialnum);
                        this.writeelement(ref sw, "Serial", false);
                        this.writeelement(ref sw, "Module.Type", true);
                        sw.WriteLine(moduletype);
                        this.writeelement(ref sw, "Module.Type", false);
                        this.writeelement(ref sw, "Assurance.True", true);
                        sw.WriteLine(hasassurance);
                        this.writeelement(ref sw, "Assurance.True", false);
                        this.writeelement(ref sw, "Start", true);
                        // The 0.# format keeps at most one decimal place, so 300.04 is written as
                        // 300 and 310.56 as 310.6.
                        sw.WriteLine("{0,0:0.#}", startf);
                        this.writeelement(ref sw, "Start", false);
                        this.writeelement(ref sw, "Stop", true);
                        sw.WriteLine("{0,0:0.#}", stopf);
                        this.writeelement(ref sw, "Stop", false);
                        this.writeelement(ref sw, "Deltaf", true);
                        sw.WriteLine("{0,0:0.#}", deltaf);
                        this.writeelement(ref sw, "Deltaf", false);
                        this.writeelement(ref sw, "NumberPts", true);
                        sw.WriteLine(numpoints.ToString());
                        this.writeelement(ref sw, "NumberPts", false);
                        this.writeelement(ref sw, "FreqList", true);
                        // The parameter hides the frequencies property and must hold at least
                        // numpoints values, since the count comes from the field and not from the
                        // list; a shorter list throws and is reported as the generic write error.
                        for (int jj = 0; jj < numpoints; jj++)
                        {
                            sw.WriteLine("{0,0:0.#}", frequencies[jj]);
                        }
                        this.writeelement(ref sw, "FreqList", false);
                        sw.Close();

                    }
                    fs.Close();
                }
            }
            catch (System.Exception ex)
            {
                if (fs != null)
                {
                    fs.Close();
                }
                if (sw != null)
                {
                    sw.Close();
                }
                retb = false;
                exx = ex;
                throw new Exception("Error Writing Autocal Characterizaton File");
            }

            return retb;

        }

        /// <summary>
        /// Writes only a start or end tag on its own line: isheader true gives &lt;name&gt; and
        /// false gives &lt;/name&gt;. name is inserted verbatim, which is how the root tag gets its
        /// attributes.
        /// </summary>
        void writeelement(ref StreamWriter sw, string name, bool isheader)
        {
            string buildstr = "<";

            if (!isheader)
                buildstr = buildstr + "/";
            buildstr = buildstr + name + ">";
            sw.WriteLine(buildstr);
        }

        /// <summary>
        /// Appends one standard as an element named stdname with numpoints lines of real,imaginary,
        /// the layout convertfloatcomplex parses. The list must have at least numpoints entries,
        /// and numpoints must match the NumberPts already written, or readacd rejects the file. Any
        /// failure is rethrown as the generic write error.
        /// </summary>
        public bool writestandarddata(string stdname, List<CenterSpace.NMath.Core.FloatComplex> acdsparam)
        {
            bool retb = true;
            FileStream fs = null;
            StreamWriter sw = null;

            try
            {
                // Append mode requires the header from writeacdheader to be in place already; each
                // element lands after whatever was written last.
                using (fs = new System.IO.FileStream(currentacd, System.IO.FileMode.Append, System.IO.FileAccess.Write, FileShare.None))
                {
                    using (sw = new StreamWriter(fs))
                    {
                        sw.NewLine = Environment.NewLine;
                        this.writeelement(ref sw, stdname, true);
                        for (int x = 0; x < this.numpoints; x++)
                        {
                            // Writes up to twelve decimals with no space after the comma, such as
                            // 0.5,-0.125. convertfloatcomplex trims each part, so both this form
                            // and the spaced form from the binary converter parse.
                            sw.WriteLine("{0,0:0.############},{1,0:0.############}", acdsparam[x].Real ,acdsparam[x].Imag );
                        }
                        this.writeelement(ref sw, stdname, false);
                        sw.Close();
                    }
                    fs.Close();
                }
            }
            catch (System.Exception ex)
            {
                retb = false;
                exx = ex;
                throw new Exception("Error Writing Autocal Characterizaton File");
            }

            return retb;

        }
        /// <summary>
        /// Appends the closing root tag that matches the one opened in writeacdheader; each call
        /// adds another closing tag.
        /// </summary>
        public bool closeacdfile()
        {
            bool retb = true;
            FileStream fs = null;
            StreamWriter sw = null;

            try
            {
                using (fs = new System.IO.FileStream(currentacd, FileMode.Append, FileAccess.Write, FileShare.None))
                {
                    using (sw = new StreamWriter(fs))
                    {
                        sw.NewLine = Environment.NewLine;
                        // The name must match the opening tag exactly, including letter case, for
                        // the result to be well-formed XML.
                        this.writeelement(ref sw, "Autocal.Characterization", false);
                        sw.Close();
                    }
                    fs.Close();
                }
            }
            catch (System.Exception ex)
            {
                if (fs != null)
                {
                    fs.Close();
                }
                if (sw != null)
                {
                    sw.Close();
                }
                retb = false;
                exx = ex;
                throw new Exception("Error Writing Autocal Characterizaton File");
            }

            return retb;
        }


    }
}
