using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    /// <summary>
    /// This class stores the calibration coefficients for a particular error terms.
    /// Usually we use an array of double 1D-array. But for better handling in case
    /// of switching points - lets use the serializable generic list class.
    /// Its very basic functionality is manipulate the coefficient table. 
    /// </summary>
    [Serializable]
    internal class RFCalCoefficient : 
        ObneTec.IRFCalCoefficient, ISerializable
    {
        /// <summary>
        /// This is the array that stores the calibration coefficient.
        /// Zero is the default value of the coefficients.
        /// If the coefficients are not populated with the current cal
        /// then we use the zero value to populate then.
        /// </summary>
        private List<CenterSpace.NMath.Core.FloatComplex> data;

        ///<summary>Stores number of points for this type of data</summary>
        private int numPoints;

        /// <summary>
        /// Error term of this object represents.
        /// </summary>
        private ObneTec.MTEnum.ErrorTerms termId;

        /// <summary>
        /// Default Val of this object
        /// </summary>
        private CenterSpace.NMath.Core.FloatComplex dfltVal;

        // need this default constructor to initialize the type for serialization

        /// <summary>
        /// Default Constructor
        /// </summary>
        public RFCalCoefficient()
        {
        }

        /// <summary>
        /// This constructor initialize the data parameter.
        /// </summary>
        /// <param name="points">number of points.</param>
        /// <param name="defaultVal">default value</param>
        /// <param name="id">error term Id</param>
        public RFCalCoefficient(int points, CenterSpace.NMath.Core.FloatComplex defaultVal,
            ObneTec.MTEnum.ErrorTerms id)
        {
            // set the error term id
            this.TermId = id;
            
            // set the default value
            this.DefaultVal = defaultVal;

            // initialize the data value
            this.DataValue = new List<CenterSpace.NMath.Core.FloatComplex>(points);

            // initialize it with default value upto the number of points
            this.NumPoints = points;
        }

        /// <summary>
        /// This constructor needed to serialize the data.
        /// </summary>
        /// <param name="info">serialization info</param>
        /// <param name="context">context</param>
        protected RFCalCoefficient(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // The key names here must match the ones in GetObjectData below.
                this.data = (List<CenterSpace.NMath.Core.FloatComplex>)
                                info.GetValue("Data", typeof(List<CenterSpace.NMath.Core.FloatComplex>));
                this.numPoints = info.GetInt32("NumPoints");
                this.termId = (ObneTec.MTEnum.ErrorTerms)info.GetValue("TermId",
                     typeof(ObneTec.MTEnum.ErrorTerms));
                // The "DftVal" key must stay as written, or default values saved earlier cannot be
                // read back.
                this.dfltVal = (CenterSpace.NMath.Core.FloatComplex)info.GetValue("DftVal",
                     typeof(CenterSpace.NMath.Core.FloatComplex));
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Deserialization of RFCalCoefficient.", ex);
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
                info.AddValue("Data", this.data);
                info.AddValue("NumPoints", this.numPoints);
                info.AddValue("TermId", this.termId);
                info.AddValue("DftVal", this.dfltVal);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of RFCalCoefficient.", ex);
                throw ex;
            }
        }

        #region Properties

        /// <summary>For accessing the error term</summary>
        public ObneTec.MTEnum.ErrorTerms TermId
        {
            // The term id should match this object's position in the owning collection, because
            // the collection indexes by position.
            get
            {
                return this.termId;
            }
            set
            {
                this.termId = value;
            }
        }

        /// <summary>
        /// Gets/Sets the Data Values.
        /// </summary>
        public List<CenterSpace.NMath.Core.FloatComplex> DataValue
        {
            set
            {
                this.data = value;
            }
            get
            {
                return this.data;
            }

        }

        /// <summary>
        /// Gets/Sets Default value
        /// </summary>
        public CenterSpace.NMath.Core.FloatComplex DefaultVal
        {
            get
            {
                return this.dfltVal;
            }
            set
            {
                this.dfltVal = value;
            }
        }

        /// <summary>
        /// Gets number of points
        /// </summary>
        public int NumPoints
        {
            // NumPoints equals the list length after every set. Direct writes to DataValue can
            // break that equality.
            get
            {
                return this.numPoints;
            }
            set
            {
                // The list grows with DefaultVal. For example, 3 stored values and value = 5
                // append 2 default entries. Existing values are kept.
                if (value > this.DataValue.Count)
                {
                    int count = value - this.DataValue.Count;

                    // DataValue must already be set before this setter runs. After the
                    // parameterless constructor, data is null.
                    for (int i = 0; i < count; i++)
                    {
                        // append the default value at the end
                        this.DataValue.Add(this.DefaultVal);
                    }

                }// end if

                // Shrinking keeps the first value entries and drops the tail. For example, 5
                // values and value = 3 keep indices 0 to 2.
                if (value < this.DataValue.Count)
                {
                    // we'll start removing at the end.
                    int removeCount = this.DataValue.Count - value;
                    int idx = value;
                    this.DataValue.RemoveRange(idx, removeCount);
                    // Capacity is released only when the helper allows it, so memory can stay
                    // reserved for a later grow.
                    if (HelperFunctions.CallTrimExcess(this.DataValue))
                    {
                        this.DataValue.TrimExcess();
                        this.DataValue.Capacity = this.DataValue.Count;
                    }
                }

                // always store the new number of points
                this.numPoints = value;
            }
        }
        #endregion
    }
}
