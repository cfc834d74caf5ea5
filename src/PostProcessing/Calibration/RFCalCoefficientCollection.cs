using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using VallaLio.Impl.ActionClass;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    /// <summary>
    /// This class stores the actual calibration coefficients. Its very basic
    /// functionality is manipulate the coefficient table.
    /// </summary>
    [Serializable]
    internal class RFCalCoefficientCollection :
        ObneTec.IRFCalCoefficientCollection, ISerializable
    {
        /// <summary>
        /// This list would contain all the coefficients.
        /// </summary>
        private List<ObneTec.IRFCalCoefficient> coefficients;

        /// <summary>
        /// This list contains all the frequency values at which
        /// the cal coefficients are measured.
        /// </summary>
        private List<double> freqList;
        
        /// <summary>
        /// Number of points.
        /// </summary>
        private int numPoints;
        /// <summary>The RF Channel Number</summary>
        private ObneTec.MTEnum.ChannelEnum chanNum;

        /// <summary>
        /// Gets/Sets channel number
        /// </summary>
        public ObneTec.MTEnum.ChannelEnum ChanNum
        {
            get
            {
                return chanNum;
            }
            set
            {
                chanNum = value;
            }
        }

        /// <summary>
        /// This member store all the information related to the calibration
        /// that should be triggered by the implementer.
        /// </summary>
        private ObneTec.IHardwareCalStatus calInfo = new CalStatusWithoutDSPTimeStamp();

        /// <summary>
        /// Constructor. Sets the channel number.
        /// </summary>
        public RFCalCoefficientCollection(ObneTec.MTEnum.ChannelEnum cNum)
        {
            ChanNum = cNum;
            calInfo = new CalStatusWithoutDSPTimeStamp();
        }

        /// <summary>
        /// This constructor needed to serialize the data.
        /// </summary>
        /// <param name="info">serialization info</param>
        /// <param name="context">context</param>
        protected RFCalCoefficientCollection(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // Every field is read inside this try, so a missing or mistyped entry is logged
                // and rethrown, and the object is never half built.
                this.coefficients =
                        (List<ObneTec.IRFCalCoefficient>)info.GetValue(
                                "Coefficients", typeof(List<ObneTec.IRFCalCoefficient>));
                this.numPoints = info.GetInt32("NumPoints");
                this.chanNum = (ObneTec.MTEnum.ChannelEnum)info.GetValue(
                                "ChanNum", typeof(ObneTec.MTEnum.ChannelEnum));
                this.freqList = (List<double>)info.GetValue(
                                "FreqList", typeof(List<double>));
                // CalInfo has its own try so that streams saved without a "CalInfo" entry still
                // load. If the entry is missing, the status created by the field initializer is
                // kept.
                try
                {
                    // The field initializer runs before this constructor body, so calInfo is never
                    // null here, even if this read fails.
                    this.calInfo = (ObneTec.IHardwareCalStatus)info.GetValue(
                                "CalInfo", typeof(ObneTec.IHardwareCalStatus));
                }
                catch (Exception)
                {}
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of RFCalCoefficientCollection", ex);
                throw ex;
            }
        }
        
        /// <summary>
        /// This function needed to serialize the data.
        /// </summary>
        /// <param name="info">serialization info</param>
        /// <param name="context">context</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // These key names must match the ones read by the deserialization constructor.
                // Renaming one stops files that were already saved from loading.
                info.AddValue("Coefficients", this.coefficients);
                info.AddValue("NumPoints", this.numPoints);
                info.AddValue("ChanNum", this.chanNum);
                info.AddValue("FreqList", this.freqList);
                // A failure to store CalInfo is ignored, so the coefficients and frequencies are
                // still written. The reader tolerates the missing entry.
                try
                {
                    info.AddValue("CalInfo", this.calInfo);
                }
                catch (Exception) { }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of RFCalCoefficientTable", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Serializes the coefficient table into the given file.
        /// </summary>
        /// <param name="fileName">file name</param>
        internal void SerializeCoefficientTable(string fileName)
        {   
            try
            {
                // Errors are logged and rethrown, so the caller can tell whether the
                // file was written.
                BinarySerializer<RFCalCoefficientCollection> validecalObj = new BinarySerializer<RFCalCoefficientCollection>(fileName);
                validecalObj.ToStream(this);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in serialization of coefficientTable", ex);
                throw;
            }
        }
        
        /// <summary>
        /// This function creates the frequency list from the given list.
        /// This function may need to call if we switch the number of points
        /// </summary>
        /// <param name="num">size of the list</param> 
        /// <param name="freq">actual list</param>
        internal void CreateFreqList(int num, List<double> freq)
        {
            // create frequency list first
            this.FrequencyList = new List<double>(num);
            
            // copy the value from the given list to the 
            // frequency list from the beginning.
            int limit = num;
            // Copy at most num values. A longer source list is cut to its first num entries.
            if (num > freq.Count)
            {
                limit = freq.Count;
            }

            for (int i=0; i<limit; ++i)
            {
                this.freqList.Add(freq[i]);
            }

            // in case given freq list is less that the
            // number required points...
            if (limit < num)
            {
                // fill the rest of the list with the value before
                // the last one of the given freq list.
                for (int i=limit; i<num; i++)
                {
                    // For example, num = 5 and freq = [1, 2, 3] give [1, 2, 3, 2, -1]. The
                    // second-to-last source value fills the gap, and -1 ends the list.
                    this.freqList.Add(freq[limit-2]);
                }
                // mark the end with -1 to show that this is not a valid value
                this.freqList[num-1] = -1;
            }
        }

        /// <summary>
        /// This function creates a frequency list of the given size filled with zeros.
        /// This function may need to call if we switch the number of points
        /// </summary>
        /// <param name="num">size of the list</param> 
        internal void CreateFreqList(int num)
        {
            // create frequency list first
            this.FrequencyList = new List<double>(num);

            // All num entries are 0. Only the size is meaningful until real frequencies are
            // loaded.
            for (int i = 0; i < num; ++i)
            {
                this.freqList.Add(0);
            }
        }

        /// <summary>
        /// This function creates a frequency list of the given size filled with
        /// increasing values.
        /// This function may need to call if we switch the number of points
        /// </summary>
        /// <param name="num">size of the list</param> 
        internal void CreateFreqListWithIncreasingValue(int num)
        {
            // create frequency list first
            this.FrequencyList = new List<double>(num);

            // Entry i holds i, for example num = 3 gives [0, 1, 2]. This gives a strictly
            // increasing placeholder axis.
            for (int i = 0; i < num; ++i)
            {
                this.freqList.Add(i);
            }
        }

        /// <summary>
        /// This function creates the whole coefficient tables.
        /// </summary>
        /// <param name="maxTerms">Number of error terms on which we
        /// build the table</param>
        /// <param name="num">number of points</param>
        internal void CreateCoefficientTable(ObneTec.MTEnum.ErrorTerms maxTerms, int num)
        {
            // update the number of points
            this.NumPoints = num;
            
            // create a new collection
            this.Coefficients = new List<ObneTec.IRFCalCoefficient>();

            // the following loop create all the coeff and populate them with the 
            // default value        
            for (ObneTec.MTEnum.ErrorTerms i = 0; i < maxTerms; i++)
            {
                RFCalCoefficient coeff;

                // find all the deltas error terms
                switch (i)
                {
                    // The four delta match terms start at complex one. Every other term starts at
                    // complex zero.
                    case ObneTec.MTEnum.ErrorTerms.DELTA_MATCH_S11E:
                    case ObneTec.MTEnum.ErrorTerms.DELTA_MATCH_S11R:
                    case ObneTec.MTEnum.ErrorTerms.DELTA_MATCH_S22E:
                    case ObneTec.MTEnum.ErrorTerms.DELTA_MATCH_S22R:
                        coeff = new RFCalCoefficient(num, IntMTConstants.OneComplex, i);
                        break;

                    // others are set to zero
                    default:
                        coeff = new RFCalCoefficient(num, IntMTConstants.ZeroComplex, i);
                        break;

                }// end switch

                this.Coefficients.Add(coeff);
            }// for error terms
        }

        #region Properties

        /// <summary>Gets/Sets Coefficients</summary>
        public List<ObneTec.IRFCalCoefficient> Coefficients
        {
            get
            {
                return this.coefficients;
            }
            set
            {
                this.coefficients = value;
            }
        }

        /// <summary>
        /// Gets the number of Coefficients
        /// </summary>
        public int Count
        {
            get
            {
                return this.Coefficients.Count;
            }
        }

        /// <summary>
        /// Gets number of points.
        /// </summary>
        public int NumPoints
        {
            get
            {
                return this.numPoints;
            }
            set
            {
                this.numPoints = value;
            }
        }

        /// <summary>
        /// Gets indexer based on some key.
        /// </summary>
        public ObneTec.IRFCalCoefficient this[ObneTec.MTEnum.ErrorTerms key]
        {
            get
            {
                // This casts the key to an int position. It is only valid for keys below Count,
                // which is the number of terms the table was created with.
                return this.coefficients[(int)key];
            }
            set
            {
                this.coefficients[(int)key] = value;
            }
        }

        /// <summary>
        /// Gets the frequency list loaded from the cal.
        /// </summary>
        public List<double> FrequencyList
        {
            get
            {
                return this.freqList;
            }
            internal set
            {
                this.freqList = value;
            }
        }
        #endregion

        /// <summary>
        /// copies RFCal Coefficient
        /// </summary>
        /// <param name="toirf"></param>
        /// <param name="fromirf"></param>
        public static void CopyRFCalCollection(ObneTec.IRFCalCoefficientCollection toirf,
                                                ObneTec.IRFCalCoefficientCollection fromirf)
        {
            // number of error terms of the basic and of the extended model
            const int basicTermCount = 12;
            const int extendedTermCount = 40;

            // The point count comes from the source's NumPoints, not from the length of its
            // frequency list.
            int points = fromirf.NumPoints;

            // create the freq list
            ((RFCalCoefficientCollection)toirf).CreateFreqList(points, fromirf.FrequencyList);

            // error terms
            ObneTec.MTEnum.ErrorTerms errorTerms = (ObneTec.MTEnum.ErrorTerms)fromirf.Count;
            
            // now create cal coeff table.
            ((RFCalCoefficientCollection)toirf).CreateCoefficientTable(errorTerms, points);


            // The first 12 terms are always copied. The source must therefore have at least 12
            // terms, each with at least points values.
            for (int i = 0; i < points; i++)
            {
                // copy the values point by point
                for (int term = 0; term < basicTermCount; term++)
                {
                    ObneTec.MTEnum.ErrorTerms key = (ObneTec.MTEnum.ErrorTerms)term;
                    toirf[key].DataValue[i] = fromirf[key].DataValue[i];
                }
                
                // With more than 12 terms, terms 12 through 39 are also copied. This needs at
                // least 40 terms on both sides.
                if ((int)errorTerms > basicTermCount)
                {
                    // if we are here it means that this coefficient holds the extended terms
                    for (int term = basicTermCount; term < extendedTermCount; term++)
                    {
                        ObneTec.MTEnum.ErrorTerms key = (ObneTec.MTEnum.ErrorTerms)term;
                        toirf[key].DataValue[i] = fromirf[key].DataValue[i];
                    }
                }
            }// end for(int i=0..

            // Copying the calibration status is best effort. A failed clone, or a target status of
            // another type, is ignored and the coefficients stay copied.
            try
            {
                if (fromirf.CalInfo != null)
                {
                    ((CalStatusWithoutDSPTimeStamp)toirf.CalInfo).InitializeFromClone(fromirf.CalInfo);
                }
            }
            catch (Exception)
            {}

        }

        /// <summary>
        /// Resize the RFCalCollection based on the the number of points
        /// </summary>
        /// <param name="numPoint"></param>
        public void Resize(int numPoint)
        {
            // update the number of points
            this.NumPoints = numPoint;
            // Each coefficient pads with its default value or truncates from the end to the new
            // size. See RFCalCoefficient.NumPoints.
            foreach (RFCalCoefficient coeff in this.Coefficients)
            {
                coeff.NumPoints = numPoint;
            }

            // need to deal with freq list
            if (this.freqList != null)
            {
                // update the freq list
                ActionHelper.ComputeNewFreqListSize(numPoint,
                        this.FrequencyList);
            }

        }
        #region IRFCalCoefficientCollection Members


        /// <summary>
        /// The status is created on first read, so callers never get null, even after loading old
        /// data.
        /// </summary>
        public ObneTec.IHardwareCalStatus CalInfo
        {
            get
            {
                if (this.calInfo == null)
                {
                    this.calInfo = new CalStatusWithoutDSPTimeStamp();
                }

                return this.calInfo;
            }
        }

        #endregion
    }
}
